/*
 * Subclass of BaseLogFileEntry whose base constructor selects the BugTrap RegExportEntry type; it
 * adds an accessor for the RegKey field.
 */
using System;

namespace Meltavex.Common.CrashLogger
{
    public class RegExportEntry : BaseLogFileEntry
    {
        public RegExportEntry()
            : base()
        {
        }

        public RegExportEntry(string fileName, string regKey)
        {
            // The implicit base() call has already created a parameterless instance, which is
            // replaced here by one built from the file name and registry key.
            BugTrapObjectInstance = Activator.CreateInstance(BugTrapObjectType, fileName, regKey); 
        }

        // For internal use when the BugTrap .NET wrapper library returns an instance
        internal RegExportEntry(object bugTrapInstance)
            : base(bugTrapInstance)
        {
        }

        public string RegKey
        {
            get
            {
                return Convert.ToString(BugTrapObjectType.GetField("RegKey").GetValue(BugTrapObjectInstance));
            }
            set
            {
                BugTrapObjectType.GetField("RegKey").SetValue(BugTrapObjectInstance, value);
            }
        }
    }
}
