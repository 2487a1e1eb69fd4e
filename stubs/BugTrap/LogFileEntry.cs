// Stand-in for the BugTrap .NET wrapper (BugTrapN): a log file attached to the crash report.
namespace IntelleSoft.BugTrap
{
    public class LogFileEntry : BaseLogFileEntry
    {
        public LogFileEntry()
        {
        }

        public LogFileEntry(string fileName)
            : base(fileName)
        {
        }
    }
}
