// Stand-in for the BugTrap .NET wrapper (BugTrapN): the arguments of its Before/AfterUnhandledException
// events, an UnhandledExceptionEventArgs that also tells where the exception came from.
using System;

namespace IntelleSoft.BugTrap
{
    public class UnhandledExceptionDelegateArgs : UnhandledExceptionEventArgs
    {
        public UnhandledExceptionDelegateArgs(object exceptionObject, ExceptionType exceptionType, bool isTerminating)
            : base(exceptionObject, isTerminating)
        {
            ExceptionType = exceptionType;
        }

        public ExceptionType ExceptionType { get; private set; }
    }
}
