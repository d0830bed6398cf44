// Stand-in for android.content.Context and ContextWrapper: the app's private files (AndroidStandIn.Host.DataDirectory),
// its assets (<AppDirectory>/Assets), its package (from the manifest) and the activities it asks the phone to open.
using System.IO;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0, Append = 32768 }

    public interface IDialogInterface { }

    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        public Context ApplicationContext => Android.App.Application.Instance;
        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName => AppManifest.Package;
        public AssetManager Assets { get; } = new AssetManager();

        public Java.IO.File FilesDir => new Java.IO.File(Directory.CreateDirectory(AndroidStandIn.Host.DataDirectory).FullName);
        public Java.IO.File ExternalCacheDir =>
            new Java.IO.File(Directory.CreateDirectory(Path.Combine(AndroidStandIn.Host.DataDirectory, "cache")).FullName);

        public Stream OpenFileInput(string name)
        {
            var path = Path.Combine(FilesDir.Path, name);
            if (!File.Exists(path)) throw new Java.IO.FileNotFoundException(path + " (No such file or directory)");
            return File.OpenRead(path);
        }

        public Stream OpenFileOutput(string name, FileCreationMode mode)
            => new FileStream(Path.Combine(FilesDir.Path, name), mode == FileCreationMode.Append ? FileMode.Append : FileMode.Create);

        /// <summary>
        /// Gives null for every name except input_method. Android returns a service object for many
        /// other names.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
            => name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : null;

        /// <summary>
        /// Only prints a line. Android launches the matching activity, or throws
        /// ActivityNotFoundException when none matches.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            AndroidStandIn.Screen.Print("Phone opens " + intent.Describe());
        }
    }

    public class ContextWrapper : Context
    {
    }
}
