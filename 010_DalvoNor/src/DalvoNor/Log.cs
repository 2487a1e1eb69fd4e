using System;
using System.Diagnostics;

namespace DalvoNor
{

    /// <summary>
    /// By default this class logger does nothing. It is
    /// for local debugging purposes only.
    /// </summary>
    public class Log
    {
        // Our class type.
        private Type type;

	
		/// <summary>
		/// Construct a new logger to log to the given class.
		/// </summary>
		/// <param name="type">Which class we are logging for.</param>
		public Log(Type type)
        {
            // Stored but read by no member shown here.
            this.type = type;
        }

        /// <summary>Null implementation of logging.</summary>
        /// <param name="msg">Informational message to log.</param>
	    public void Debug(String msg)
        {
        }

        /// <summary>Null implementation of error logging.</summary>
        /// <param name="msg">Message to log.</param>
		public void Error(String msg)
        {
        }

        /// <summary>Null implementation of exception logging.</summary>
		/// <param name="msg">General message to log.</param>
		/// <param name="e">Exception being thrown.</param>
		public void Error(String msg, Exception e)
        {
        }

        /// <summary>Whether or not debugging is enabled.</summary>
		public bool IsDebugEnabled
		{
			// Always false, so callers guarding output with this check never build debug text.
			get {
				return false;
			}
		}
	}
}
