/*
 * Checks that IntelligentLogger formats messages by level, passes exceptions on and ignores a
 * logger added twice. Each test registers its own RecordingLogger on the static IntelligentLogger.
 * It then asserts on the lines that logger collected, one string per call in the form "LEVEL tag
 * message".
 */
using System;
using System.Collections.Generic;
using RenriTec;
using Xunit;

namespace BelsaZa.Tests
{
    public class LoggingTests
    {
        private class RecordingLogger : ILogger
        {
            public readonly List<string> Lines = new List<string>();
            /// <summary>
            /// Captured when the logger is built, which happens on the test's thread.
            /// </summary>
            private readonly int thread = Environment.CurrentManagedThreadId;

            // Only the test's own thread: work left running by other tests may log meanwhile.
            public void Write(LogLevel level, string tag, string message)
            {
                if (Environment.CurrentManagedThreadId == thread)
                    Lines.Add(level + " " + tag + " " + message);
            }
        }

        private static RecordingLogger Register()
        {
            var logger = new RecordingLogger();
            IntelligentLogger.AddLogger(logger);
            return logger;
        }

        [Fact]
        public void EachLevelReachesTheLoggersFormatted()
        {
            var logger = Register();

            IntelligentLogger.LogDebug("{0} records", 3);
            IntelligentLogger.LogInfo("started {0} at {1}", "run", 7);
            // With no arguments the braces stay as written instead of being read as a format item.
            IntelligentLogger.LogWarn("no args keeps {braces}");
            IntelligentLogger.LogError("failed");

            Assert.Equal(new[] { "DEBUG belsaza 3 records", "INFO belsaza started run at 7", "WARN belsaza no args keeps {braces}", "ERROR belsaza failed" }, logger.Lines);
        }

        [Fact]
        public void ErrorWithExceptionCarriesTheException()
        {
            var logger = Register();
            var exception = new InvalidOperationException("boom");

            IntelligentLogger.LogError("Sync failed.", exception);

            // The exception is never thrown, so its stack trace is empty and the line ends right
            // after "Stacktrace: ".
            Assert.Equal(new[] { "ERROR belsaza Sync failed. Ex: " + exception + " Stacktrace: " }, logger.Lines);
        }

        [Fact]
        public void LoggerAddedTwiceIsWarnedAboutAndWritesOnce()
        {
            var logger = Register();

            // The second add only logs a warning, which this logger records first, before the
            // single info line.
            IntelligentLogger.AddLogger(logger);
            IntelligentLogger.LogInfo("once");

            Assert.Equal(2, logger.Lines.Count);
            Assert.StartsWith("WARN belsaza Try to add", logger.Lines[0]);
            Assert.Equal("INFO belsaza once", logger.Lines[1]);
        }
    }
}
