using System;

namespace Meltavex.Common.CrashLogger
{
    //
    // Summary:
    //     This enumeration specifies the activity type.
    public enum ActivityType
    {
        //
        // Summary:
        //     Shows error report UI (default).
        ShowUI = 1,
        //
        // Summary:
        //     Save report in the file on local drive or network share.
        SaveReport = 2,
        //
        // Summary:
        //     Send report using a local MAPI compatible mail client.
        MailReport = 3,
        //
        // Summary:
        //     Send report using embedded SMTP client.
        SendReport = 4
    }
    //
    // Summary:
    //     This enumeration specifies the dialog message type.
    public enum DialogMessageType
    {
        //
        // Summary:
        //     Introductory message 1.
        Intro1 = 1,
        //
        // Summary:
        //     Introductory message 2.
        Intro2 = 2
    }
    //
    // Summary:
    //     This enumeration specifies the exception type.
    public enum ExceptionType
    {
        //
        // Summary:
        //     Native Win32/C++/Pascal exception.
        NativeException = 0,
        //
        // Summary:
        //     The managed .NET defined exception in Yalta C++ manner.
        DomainException = 1,
        //
        // Summary:
        //     The managed .NET defined exception in Yalta C# manner.
        ThreadException = 2
    }
    //
    // Summary:
    //     This enumeration specifies the error report flags.
    [Flags]
    public enum FlagsType
    {
        //
        // Summary:
        //     No flags set.
        None = 0,
        //
        // Summary:
        //     Include user extended information.
        DetailedMode = 1,
        //
        // Summary:
        //     Enable user to edit email notification message.
        EditMail = 2,
        //
        // Summary:
        //     Attach error report to email notification message.
        AttachReport = 4,
        //
        // Summary:
        //     List running processes.
        ListProcesses = 8,
        //
        // Summary:
        //     Show advanced UI options.
        ShowAdvancedUI = 16,
        //
        // Summary:
        //     Attach screen capture to email notification message.
        ScremiraLio = 32,
        //
        // Summary:
        //     Embed native exception information.
        NativeInfo = 64,
        //
        // Summary:
        //     Intercept unhandled exceptions.
        InterceptSUEF = 128,
        //
        // Summary:
        //     Describe platform error code.
        DescribeError = 256,
        //
        // Summary:
        //     Restart application after handled exception or crash.
        RestartApp = 512
    }
    //
    // Summary:
    //     This enumeration specifies the log echo type.
    [Flags]
    public enum LogEchoType
    {
        //
        // Summary:
        //     No echo.
        None = 0,
        //
        // Summary:
        //     Echo log to console standard output stream.
        StdOut = 1,
        //
        // Summary:
        //     Echo log to console error output stream.
        StdErr = 2,
        //
        // Summary:
        //     Echo log to debugger debug output stream.
        DbgOut = 4
    }
    //
    // Summary:
    //     This enumeration specifies the log flags.
    [Flags]
    public enum LogFlagsType
    {
        //
        // Summary:
        //     No flags set.
        None = 0,
        //
        // Summary:
        //     Show log level.
        ShowLogLevel = 1,
        //
        // Summary:
        //     Show time stamp.
        ShowTimeStamp = 2
    }
    //
    // Summary:
    //     This enumeration specifies the logging format.
    public enum LogFormatType
    {
        //
        // Summary:
        //     Record log entries in XML format.
        Xml = 1,
        //
        // Summary:
        //     Record log entries in plain old text format.
        Text = 2,
        //
        // Summary:
        //     Continuous stream format without any special formatting.
        Stream = 3
    }

    /// <summary>
    /// This enumeration specifies the logging level.
    /// </summary>
    public enum LogLevelType
    {
        /// <summary>
        /// No logging.
        /// </summary>
        None = 0,
        /// <summary>
        /// Log errors.
        /// </summary>
        Error = 1,
        /// <summary>
        /// Log warnings.
        /// </summary>
        Warning = 2,
        /// <summary>
        /// Log important events.
        /// </summary>
        Important = 3,
        /// <summary>
        /// Log informational events.
        /// </summary>
        Info = 4,
        /// <summary>
        /// Log miscellaneous details.
        /// </summary>
        Verbose = 5,
        /// <summary>
        /// Log all entries.
        /// </summary>
        All = 5,
    }
    //
    // Summary:
    //     This enumeration specifies the log type.
    public enum LogType
    {
        //
        // Summary:
        //     Log file.
        LogFile = 0,
        //
        // Summary:
        //     Registry export file.
        RegExport = 1
    }
    //
    // Summary:
    //     This enumeration specifies the mini-dump type.
    [Flags]
    public enum MinidumpType
    {
        //
        // Summary:
        //     Do not create mini-dump file.
        NoDump = -1,
        //
        // Summary:
        //     Normal dump with stacks only.
        Normal = 0,
        //
        // Summary:
        //     Include global variables.
        WithDataSegs = 1,
        //
        // Summary:
        //     Dump all process memory (large dump).
        WithFullMemory = 2,
        //
        // Summary:
        //     Add process handle information.
        WithHandleData = 4,
        //
        // Summary:
        //     Strip unnecessary modules and data from dump file.
        FilterMemory = 8,
        //
        // Summary:
        //     Retrieve missing data by scanning memory.
        ScanMemory = 16,
        //
        // Summary:
        //     Include unloaded module list.
        WithUnloadedModules = 32,
        //
        // Summary:
        //     Include referenced memory from other processes.
        WithIndirectlyReferencedMemory = 64,
        //
        // Summary:
        //     Strip paths from modules list.
        FilterModulePaths = 128,
        //
        // Summary:
        //     Include thread states and add thread context.
        WithProcessThreadData = 256,
        //
        // Summary:
        //     Dump read-write memory of thread stacks.
        WithPrivateReadWriteMemory = 512,
        //
        // Summary:
        //     For use with WithFullMemory and WithIndirectlyReferencedMemory.
        WithoutOptionalData = 1024,
    }
    //
    // Summary:
    //     This enumeration specifies the error report format.
    public enum ReportFormatType
    {
        //
        // Summary:
        //     Create error report in XML format.
        Xml = 1,
        //
        // Summary:
        //     Create error report in plain old text format.
        Text = 2
    }
}
