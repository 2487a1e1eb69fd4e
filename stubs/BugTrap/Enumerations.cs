// Stand-in for the BugTrap .NET wrapper (BugTrapN): the enumerations its members take. The numbers
// are those of Meltavex.Common.CrashLogger's copies, which hand values on by number.
using System;

namespace IntelleSoft.BugTrap
{
    public enum ExceptionType
    {
        NativeException = 0,
        DomainException = 1,
        ThreadException = 2
    }

    [Flags]
    public enum LogEchoType
    {
        None = 0,
        StdOut = 1,
        StdErr = 2,
        DbgOut = 4
    }

    public enum LogFormatType
    {
        Xml = 1,
        Text = 2,
        Stream = 3
    }

    public enum LogLevelType
    {
        None = 0,
        Error = 1,
        Warning = 2,
        Important = 3,
        Info = 4,
        Verbose = 5,
        All = 5
    }
}
