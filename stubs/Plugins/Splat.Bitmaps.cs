// Stand-in for Splat's bitmap loading (BitmapLoader, IBitmap), which the served Splat (v7 on) no longer has:
// a bitmap here only names the app resource it was loaded from.
using System.Threading.Tasks;

namespace Splat
{
    public interface IBitmap
    {
        string Source { get; }
    }

    public class BitmapLoader
    {
        public static BitmapLoader Current { get; } = new BitmapLoader();

        public Task<IBitmap> LoadFromResource(string source, float? desiredWidth, float? desiredHeight)
            => Task.FromResult<IBitmap>(new ResourceBitmap(source));

        private class ResourceBitmap : IBitmap
        {
            public string Source { get; }
            public ResourceBitmap(string source) { Source = source; }
        }
    }
}
