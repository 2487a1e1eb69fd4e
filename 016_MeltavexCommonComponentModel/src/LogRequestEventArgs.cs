namespace Meltavex.Common.ComponentModel
{
	using System;

	/// <summary>
	/// A message that a model asks the application to log (see Model.LogRequest); a message given
	/// alone is logged as Info.
	/// </summary>
	public sealed class LogRequestEventArgs : EventArgs
	{
		public LogRequestEventArgs(string message)
			: this(message, LogLevel.Info, null, null)
		{
		}

		public LogRequestEventArgs(string message, LogLevel logLevel, Exception exception)
			: this(message, logLevel, exception, null)
		{
		}

		/// <param name="userState">Anything the listener needs to log the message, e.g. a logging context.</param>
		public LogRequestEventArgs(string message, LogLevel logLevel, Exception exception, object userState)
		{
			this.Message = message;
			this.LogLevel = logLevel;
			this.Exception = exception;
			this.UserState = userState;
		}

		public string Message { get; private set; }

		public LogLevel LogLevel { get; private set; }

		public Exception Exception { get; private set; }

		public object UserState { get; private set; }
	}
}
