// Stand-in for the BugTrap .NET wrapper (BugTrapN): the files attached to the next crash report. The
// list is one per process, whichever LogFiles object is asked.
using System.Collections.Generic;

namespace IntelleSoft.BugTrap
{
    public class LogFiles
    {
        private static readonly List<BaseLogFileEntry> _entries = new List<BaseLogFileEntry>();

        public int Count
        {
            get { lock (_entries) { return _entries.Count; } }
        }

        public IEnumerable<BaseLogFileEntry> Entries
        {
            get { lock (_entries) { return _entries.ToArray(); } }
        }

        public void Add(LogFileEntry entry)
        {
            lock (_entries) { _entries.Add(entry); }
        }

        public void Add(RegExportEntry entry)
        {
            lock (_entries) { _entries.Add(entry); }
        }

        public void Clear()
        {
            lock (_entries) { _entries.Clear(); }
        }
    }
}
