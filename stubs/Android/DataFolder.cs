// Stand-in: the app's private data folder on the phone; the Device (or a test) points it elsewhere.
namespace Android
{
    public static class DataFolder
    {
        public static string Path { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "belsaza-data");
    }
}
