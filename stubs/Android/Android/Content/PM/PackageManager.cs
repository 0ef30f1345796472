// Stand-in for Android.Content.PM: the PackageManager reads the app's package and version from its
// manifest (Properties/AndroidManifest.xml beside the app); the manifest attribute enums.
namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager() { }

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            return new PackageInfo { VersionName = Android.App.Phone.Manifest.Root.Attribute(Android.App.Phone.AndroidXml + "versionName")?.Value };
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo() { }
        public string VersionName { get; internal set; }
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public enum LaunchMode
    {
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }
}
