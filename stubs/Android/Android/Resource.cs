// Stand-in for Android.Resource: the framework's resource ids the app names.
namespace Android
{
    public static class Resource
    {
        public static class String
        {
            public const int Ok = 17039370;
        }
    }
}
