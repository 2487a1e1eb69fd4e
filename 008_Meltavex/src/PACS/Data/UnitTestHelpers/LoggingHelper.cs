using System;
using Meltavex.Instrumentation;

namespace Meltavex.PACS.Data.UnitTestHelpers
{
	/// <summary>
	/// Mockable proxy for the Logging instance.
	/// 
	/// This allows tests to replace it with a mock implementation to 
	/// make it possible to avoid writing errors to the actual log file
	/// during testing.
	/// </summary>
	public class LoggingHelper
	{
		/// <summary>
		/// Tests override Error instead of touching this instance, so nothing reaches the real log.
		/// </summary>
		private readonly Logging _logging;

		/// <summary>
		/// Constructor for the logging helper
		/// </summary>
		/// <param name="logging">the logging instance to use</param>
		public LoggingHelper(Logging logging)
		{
			_logging = logging;
		}

		/// <summary>
		/// Logs an error message.
		/// </summary>
		/// <param name="msg">the message to write</param>
		/// <param name="exception">the exception (if any) related to the failure</param>
		/// <param name="context">the context to log the message with</param>
		public virtual void Error(String msg, Exception exception, Logging.Context context)
		{
			// Forwards unchanged; the exception may be null when there is no related failure.
			_logging.Error(msg, exception, context);
		}
	}

}
