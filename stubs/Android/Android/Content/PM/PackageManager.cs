// Stand-in for Android.Content.PM: the PackageManager reads the app's package and version from its
// manifest (Properties/AndroidManifest.xml beside the app); the manifest attribute enums.
namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager() { }

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var manifest = Android.App.Phone.Manifest.Root;
            return new PackageInfo
            {
                PackageName = manifest.Attribute("package")?.Value,
                VersionName = manifest.Attribute(Android.App.Phone.AndroidXml + "versionName")?.Value
            };
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo() { }
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }
}
