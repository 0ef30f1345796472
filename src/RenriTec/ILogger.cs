/*
 * Declares a log sink for leveled, tagged messages, ranked DEBUG 1 to ERROR 4.
 */
using Android.Util;

namespace RenriTec
{
	public interface ILogger
	{

		void Write(LogLevel level, string tag, string message);

	}

	public enum LogLevel
	{
		DEBUG = 1, 
		INFO = 2, 
		WARN = 3, 
		ERROR = 4
	}
}
