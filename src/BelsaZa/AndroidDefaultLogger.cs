/*
 * Sends the shared logger's messages to the Android system log, translating its levels to Android
 * priorities; any two instances count as equal.
 */
using System;
using Android.Util;
using RenriTec;

namespace BelsaZa
{
    public class AndroidDefaultLogger : ILogger
    {
        public void Write(LogLevel level, string tag, string message)
        {
            Log.WriteLine(ConvertLogLevel(level), tag, message);
        }

        /// <summary>
        /// Debug and Info both map to Info priority; Error and any value not listed map to Error.
        /// </summary>
        LogPriority ConvertLogLevel(LogLevel l)
        {
            switch (l)
            {
                case LogLevel.DEBUG:
                    return LogPriority.Info;
                case LogLevel.INFO:
                    return LogPriority.Info;
                case LogLevel.WARN:
                    return LogPriority.Warn;
                case LogLevel.ERROR:
                default:
                    return LogPriority.Error;
            }
        }

        /// <summary>
        /// Equality goes by runtime type only, so every instance of this class equals every other
        /// one.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (GetType().Equals(obj.GetType()));
        }

        /// <summary>
        /// A fixed hash keeps hashing in step with the type-only Equals, since equal objects must
        /// share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return 493843;
        }
    }
}
