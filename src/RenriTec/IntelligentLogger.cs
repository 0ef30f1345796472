/*
 * Static fan-out logger: a message at or above a fixed minimum level is formatted once and written
 * to every registered ILogger in registration order, each with the same fixed tag. A logger only
 * receives messages logged after it was passed to AddLogger, and all the level helpers route
 * through Log.
 */
using System;
using System.Collections.Generic;
using static RenriTec.IntelligentLogger;

namespace RenriTec
{
   public class IntelligentLogger
    {
        static List<ILogger> LoggerImplementations = new List<ILogger>();

        /// <summary>
        /// Levels compare by the enum's ordering, so with DEBUG as the minimum every level ranked
        /// at or above it is written.
        /// </summary>
        const LogLevel LEVEL = LogLevel.DEBUG;

        public static void AddLogger(ILogger logger)
        {
            // Contains uses equality, so the same instance, or one equal to it, is rejected with a
            // warning instead of being registered twice.
            if (!LoggerImplementations.Contains(logger))
            {
                LoggerImplementations.Add(logger);
            }
            else
            {
                Log(LogLevel.WARN, "Try to add nw logger, but already exist a logger-implementation of this type");
            }
        }

        public static void Log(LogLevel level, string message, params object[] args)
        {
            if (level >= LEVEL)
            {
                // Without arguments the message is passed on unformatted, so braces in it need no
                // escaping.
                string formattedMessage = (args?.Length > 0) ? string.Format(message, args) : message;
                foreach (ILogger logger in LoggerImplementations)
                {
                    logger.Write(level, "belsaza", formattedMessage);
                }
            }
        }

        public static void LogDebug(string message, params object[] args)
        {
            Log(LogLevel.DEBUG, message, args);
        }

        public static void LogInfo(string message, params object[] args)
        {
            Log(LogLevel.INFO, message, args);
        }

        public static void LogWarn(string message, params object[] args)
        {
            Log(LogLevel.WARN, message, args);
        }

        public static void LogError(string message, params object[] args)
        {
            Log(LogLevel.ERROR, message, args);
        }

        /// <summary>
        /// The exception and its stack trace are formatted in here, so Log receives no arguments
        /// and leaves the result as it is.
        /// </summary>
        public static void LogError(string message, Exception e)
        {
            message += " Ex: {0} Stacktrace: {1}";
            message = String.Format(message, e, e.StackTrace);
            Log(LogLevel.ERROR, message);
        }

    }
}
