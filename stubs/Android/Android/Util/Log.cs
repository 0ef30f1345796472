// Stand-in for Android.Util.Log (logcat): writes each line to standard error.
namespace Android.Util
{
    public enum LogPriority
    {
        Info = 4,
        Warn = 5,
        Error = 6
    }

    public static class Log
    {
        public static int WriteLine(LogPriority priority, string tag, string msg)
        {
            System.Console.Error.WriteLine($"{priority.ToString()[0]}/{tag}: {msg}");
            return 0;
        }

        public static int Error(string tag, string msg) => WriteLine(LogPriority.Error, tag, msg);
    }
}
