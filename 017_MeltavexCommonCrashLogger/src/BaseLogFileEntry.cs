/*
 * Wraps one log-file entry object from the loaded BugTrap assembly and reaches its members only
 * through reflection. Each constructor first picks the BugTrap type that matches the runtime
 * subclass. It then either creates a new instance of that type or adopts one handed in, and
 * LogFileName and ToString forward to that instance.
 */
using System;
using System.Reflection;

namespace Meltavex.Common.CrashLogger
{
    public class BaseLogFileEntry
    {
        public BaseLogFileEntry()
        {
            // Create an instance of the matching BugTrap object
            BugTrapObjectType = GetBugTrapInstanceType();
            BugTrapObjectInstance = Activator.CreateInstance(BugTrapObjectType);
        }

        public BaseLogFileEntry(string fileName)
        {
            // Create an instance of the matching BugTrap object
            BugTrapObjectType = GetBugTrapInstanceType();
            // The BugTrap type must have a constructor that takes a single string argument.
            BugTrapObjectInstance = Activator.CreateInstance(BugTrapObjectType, fileName);
        }

        // For internal use when the BugTrap .NET wrapper library returns an instance
        public BaseLogFileEntry(object bugTrapInstance)
        {
            // Null is rejected up front because every later reflective call targets this instance.
            if (bugTrapInstance == null)
            {
                throw new ArgumentNullException("bugTrapInstance");
            }

            // Wrap the existing BugTrap object
            BugTrapObjectType = GetBugTrapInstanceType();
            BugTrapObjectInstance = bugTrapInstance;
        }

        public string LogFileName
        {
            get
            {
                // LogFileName is read and written as a public field of the BugTrap type, not as a
                // property.
                return Convert.ToString(BugTrapObjectType.GetField("LogFileName").GetValue(BugTrapObjectInstance));
            }
            set
            {
                BugTrapObjectType.GetField("LogFileName").SetValue(BugTrapObjectInstance, value);
            }
        }

        protected Type BugTrapObjectType
        {
            get; private set;
        }

        internal object BugTrapObjectInstance
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the string representation of the Bug Trap object
        /// </summary>
        /// <returns>The string</returns>
        public override string ToString()
        {
            return Convert.ToString(BugTrapObjectType.GetMethod("ToString").Invoke(BugTrapObjectInstance, null));
        }

        private Type GetBugTrapInstanceType()
        {
            Type type = null;

            // This runs inside the base constructor but still sees the derived runtime type, so a
            // RegExportEntry maps to the BugTrap RegExportEntry type, and any other subclass falls
            // back to the base type.
            if (this is LogFileEntry)
            {
                type = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.LogFileEntry");
            }
            else if (this is RegExportEntry)
            {
                type = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.RegExportEntry");
            }
            else
            {
                type = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.BaseLogFileEntry");
            }

            return type;
        }
    }
}
