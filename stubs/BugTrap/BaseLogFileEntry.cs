// Stand-in for the BugTrap .NET wrapper (BugTrapN): a file attached to the crash report.
namespace IntelleSoft.BugTrap
{
    public class BaseLogFileEntry
    {
        public string LogFileName;

        public BaseLogFileEntry()
        {
        }

        public BaseLogFileEntry(string fileName)
        {
            LogFileName = fileName;
        }

        public override string ToString()
        {
            return LogFileName;
        }
    }
}
