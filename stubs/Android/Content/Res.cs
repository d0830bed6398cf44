// Stand-in for android.content.res: AssetManager (reads the head's Assets/ copied to <AppDirectory>/Assets),
// Configuration and ColorStateList.
using System.IO;

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName)
        {
            var path = Path.Combine(AndroidStandIn.Host.AppDirectory, "Assets", fileName);
            if (!File.Exists(path)) throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }
    }

    /// <summary>
    /// Has no members here, unlike Android's Configuration, which carries fields such as
    /// orientation and locale.
    /// </summary>
    public class Configuration : Java.Lang.Object { }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) { States = states; Colors = colors; }
        public int[][] States { get; }
        public int[] Colors { get; }
    }
}
