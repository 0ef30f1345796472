// Stand-in for Android.OS: binders (a bound service hands its Binder to the client in the same
// process), the device's Build data, the external storage folder (a folder in the app's data folder)
// and the main Looper.
using System.IO;

namespace Android.OS
{
    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public static class Build
    {
        public const string Manufacturer = "BelsaZa";
        public const string Brand = "stand-in";
        public const string Product = "phone";
        public const string Model = "Android stand-in";

        public static class VERSION
        {
            public const string Release = "9";
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public enum BuildVersionCodes
    {
        P = 28
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var folder = new Java.IO.File(Path.Combine(Android.DataFolder.Path, "external"));
                folder.Mkdirs();
                return folder;
            }
        }
    }

    public class Looper : Java.Lang.Object
    {
        Looper() { }
        public static Looper MainLooper { get; } = new Looper();
    }
}
