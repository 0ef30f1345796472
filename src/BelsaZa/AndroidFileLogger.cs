/*
 * Appends log lines to a text file on external storage, one file per logger instance. All
 * instances share one static lock, so writes from different threads, or from several loggers,
 * never interleave in a file.
 */
using System;
using System.IO;
using RenriTec;

namespace BelsaZa
{
    public class AndroidFileLogger : ILogger
    {
        static object locker = new object();
        string logfilePath;

        public AndroidFileLogger()
        {
            // The creation time goes into the file name, so a logger built at a different second
            // writes to a separate file.
            var timeStamp = System.DateTime.Now.ToString("yy_MM_dd__hh_mm_ss");
            var path = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            logfilePath = string.Format("{0}/belsaza_{1}.txt", path, timeStamp);
        }

        public void Write(LogLevel level, string tag, string message)
        {
            // The timestamp is taken before the lock, so it records when the message arrived
            // rather than when it was written.
            var timestamp = System.DateTime.Now.ToString("G");
            lock (locker)
            {
                try
                {
                    // The file is opened and closed on every call, so each line is on disk once
                    // the call returns.
                    using (var writer = File.AppendText(logfilePath))
                    {
                        // Each line holds the timestamp, the level and the message; the tag
                        // parameter is not written.
                        writer.WriteLine(timestamp + " " + level.ToString() + " " + message);
                    }
                }
                catch (System.UnauthorizedAccessException)
                {
                }
            }
        }

        public override bool Equals(object obj)
        {
            return (GetType().Equals(obj.GetType()));
        }

        public override int GetHashCode()
        {
            return 3456634;
        }
    }
}
