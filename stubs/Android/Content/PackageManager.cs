// Stand-in for android.content.pm: the package manager answers for this app's package from
// <AppDirectory>/Properties/AndroidManifest.xml (version code and name, meta-data); other packages are not installed.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.OS;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    [Flags]
    public enum PackageInfoFlags { MetaData = 128 }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureTelephony = "android.hardware.telephony";

        /// <summary>
        /// True for telephony alone, whatever the host has. Android answers from the device's real
        /// features.
        /// </summary>
        public bool HasSystemFeature(string name) => name == FeatureTelephony;

        /// <summary>
        /// Answers for this app's own package only and throws NameNotFoundException for any other
        /// package, even one that a phone would have installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != AppManifest.Package) throw new NameNotFoundException(packageName);
            return new PackageInfo
            {
                PackageName = packageName,
                VersionCode = AppManifest.VersionCode,
                VersionName = AppManifest.VersionName,
                ApplicationInfo = new ApplicationInfo { MetaData = flags.HasFlag(PackageInfoFlags.MetaData) ? AppManifest.MetaData() : null },
            };
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public int VersionCode { get; set; }
        public string VersionName { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public Bundle MetaData { get; set; }
    }
}

namespace Android.Content
{
    static class AppManifest
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        static readonly Lazy<XElement> Root = new Lazy<XElement>(() =>
            XDocument.Load(Path.Combine(AndroidStandIn.Host.AppDirectory, "Properties", "AndroidManifest.xml")).Root);

        public static string Package => (string)Root.Value.Attribute("package");
        public static int VersionCode => (int?)Root.Value.Attribute(A + "versionCode") ?? 0;
        public static string VersionName => (string)Root.Value.Attribute(A + "versionName");

        // Null when the manifest has no meta-data, as on a phone.
        public static Bundle MetaData()
        {
            var items = Root.Value.Elements("application").Elements("meta-data").ToList();
            if (items.Count == 0) return null;
            var bundle = new Bundle();
            foreach (var item in items) bundle.PutString((string)item.Attribute(A + "name"), (string)item.Attribute(A + "value"));
            return bundle;
        }
    }
}
