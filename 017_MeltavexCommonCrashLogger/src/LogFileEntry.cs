namespace Meltavex.Common.CrashLogger
{
    /// <summary>
    /// Wraps IntelleSoft.BugTrap.LogFileEntry. The base class picks that type because this object
    /// is a LogFileEntry.
    /// </summary>
    public class LogFileEntry : BaseLogFileEntry
    {
        public LogFileEntry()
            : base()
        {
        }

        public LogFileEntry(string fileName)
            : base(fileName)
        {
        }

        // For internal use when the BugTrap .NET wrapper library returns an instance
        internal LogFileEntry(object bugTrapInstance)
            : base(bugTrapInstance)
        {
        }
    }
}
