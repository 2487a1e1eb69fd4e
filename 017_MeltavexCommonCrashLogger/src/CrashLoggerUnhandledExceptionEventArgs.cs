using System;

namespace Meltavex.Common.CrashLogger
{
    /// <summary>
    /// Provides data for BeforeUnhandledException and AfterUnhandledException events.
    /// </summary>
    public sealed class CrashLoggerUnhandledExceptionEventArgs : UnhandledExceptionEventArgs
    {
        /// <summary>
        /// exception is null when the wrapper passed no arguments. In that case CrashLogger
        /// supplies DomainException and isTerminating set to true.
        /// </summary>
        public CrashLoggerUnhandledExceptionEventArgs(object exception, ExceptionType type, bool isTerminating)
            : base(exception, isTerminating)
        {
            ExceptionType = type;
        }

        /// <summary>
        /// Gets the exception type.
        /// </summary>
        public ExceptionType ExceptionType { get; private set; }
    }
}
