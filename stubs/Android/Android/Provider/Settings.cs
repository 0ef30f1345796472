// Stand-in for Android.Provider.Settings: the system settings' intent action and default sound URI the app names.
namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

        public static class System
        {
            public static readonly Android.Net.Uri DefaultNotificationUri = Android.Net.Uri.Parse("content://settings/system/notification_sound");
        }
    }
}
