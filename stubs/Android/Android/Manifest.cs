// Stand-in for Android.Manifest: the permission names the app asks for.
namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string ForegroundService = "android.permission.FOREGROUND_SERVICE";
        }
    }
}
