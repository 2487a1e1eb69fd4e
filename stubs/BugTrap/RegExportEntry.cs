// Stand-in for the BugTrap .NET wrapper (BugTrapN): a registry key exported into the crash report.
namespace IntelleSoft.BugTrap
{
    public class RegExportEntry : BaseLogFileEntry
    {
        public string RegKey;

        public RegExportEntry()
        {
        }

        public RegExportEntry(string fileName, string regKey)
            : base(fileName)
        {
            RegKey = regKey;
        }
    }
}
