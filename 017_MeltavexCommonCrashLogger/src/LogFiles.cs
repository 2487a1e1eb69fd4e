using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Meltavex.Common.CrashLogger
{
    /// <summary>
    /// LogFiles exposes static methods - they can be accessed without declaring a LogFiles instance object.
    /// </summary>
    public class LogFiles
    {
        private static Type LogFilesType { get; set; }
        /// <summary>
        /// All static members below act on this shared instance, not on LogFilesInstance.
        /// </summary>
        private static object LogFilesStaticInstance { get; set; }
        private object LogFilesInstance { get; set; }

        static LogFiles()
        {
            LogFilesType = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.LogFiles");
            // Created in the static constructor, so a load or type failure surfaces as
            // TypeInitializationException on first use of LogFiles.
            LogFilesStaticInstance = Activator.CreateInstance(LogFilesType);
        }

        public LogFiles()
        {
            LogFilesInstance = Activator.CreateInstance(LogFilesType);
        }

        /// <summary>
        /// Returns the number of entries in the collection.
        /// </summary>
        public static int Count
        {
            get
            {
                return Convert.ToInt32(LogFilesType.GetProperty("Count").GetValue(LogFilesStaticInstance, null));
            }
        }

        /// <summary>
        /// Returns an System.Collections.Generic.IEnumerable wrapper of the collection.
        /// </summary>
        public static IEnumerable<BaseLogFileEntry> Entries
        {
            // Copies the entries into a new list at call time, so a later Add, Clear or Delete
            // does not change a list already returned. Each item gets a new wrapper object on
            // every call.
            get
            {
                // Get the C++ wrapper ienumerables
                var entries = LogFilesType.GetProperty("Entries");

                List<BaseLogFileEntry> list = new List<BaseLogFileEntry>();
                foreach (object entry in (IEnumerable)entries.GetValue(LogFilesStaticInstance, null))
                {
                    // An entry of an unrecognised type throws ApplicationException and aborts the
                    // whole enumeration.
                    list.Add(GetWrapperInstance(entry));
                }
                return list;
            }
        }

        /// <summary>
        /// Adds the entry to collection.
        /// </summary>
        /// <param name="entry">The log file entry to add.</param>
        public static void Add(LogFileEntry entry)
        {
            Type type = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.LogFileEntry");
            // entry must not be null. Its BugTrapObjectInstance is read before the call, so a null
            // entry throws NullReferenceException.
            LogFilesType.GetMethod("Add", new Type[] { type }).Invoke(LogFilesStaticInstance, new object[] { entry.BugTrapObjectInstance });
        }

        /// <summary>
        /// Adds the registry entry to collection.
        /// </summary>
        /// <param name="entry">The registry export entry to add.</param>
        public static void Add(RegExportEntry entry)
        {
            Type type = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.RegExportEntry");
            LogFilesType.GetMethod("Add", new Type[] { type }).Invoke(LogFilesStaticInstance, new object[] { entry.BugTrapObjectInstance });
        }

        /// <summary>
        /// Clears entries in collection.
        /// </summary>
        public static void Clear()
        {
            LogFilesType.GetMethod("Clear").Invoke(LogFilesStaticInstance, null);
        }

        /// <summary>
        /// Deletes the log file from file system and removes corresponding entry from collection.
        /// </summary>
        /// <param name="fileName">Name of the log file.</param>
        public static void Delete(string fileName)
        {
            LogFilesType.GetMethod("Delete").Invoke(LogFilesStaticInstance, new object[] { fileName });
        }

        /// <summary>
        /// Gets the concrete entry object.
        /// </summary>
        /// <param name="index">The index in collection of log files</param>
        /// <returns>LogFileEntry or RegExportEntry</returns>
        public static BaseLogFileEntry GetEntry(int index)
        {
            // There is no range check here. If the wrapper returns null, GetWrapperInstance throws
            // NullReferenceException at obj.GetType().
            return GetWrapperInstance(LogFilesType.GetMethod("GetEntry", new Type[] { typeof(int) }).Invoke(LogFilesStaticInstance, new object[] { index }));
        }

        // Get the LogFiles entry, as a BaseLogFileEntry, LogFileEntry, or RegExportEntry - returns object to avoid a union type
        // Public, to allow iteration of bug trap objects.
        public static object GetEntry(string fileName)
        {
            // Declared as object, but the result is always a BaseLogFileEntry or one of its
            // subclasses.
            return GetWrapperInstance(LogFilesType.GetMethod("GetEntry", new Type[] { typeof(string) }).Invoke(LogFilesStaticInstance, new object[] { fileName }));
        }

        /// <summary>
        /// The specific types are tested before the base type, so an entry gets the most specific
        /// wrapper even if its direct base is the BugTrap base entry. Only one level of derivation
        /// is recognised; anything deeper throws.
        /// </summary>
        private static BaseLogFileEntry GetWrapperInstance(object obj)
        {
            BaseLogFileEntry logFile = null;

            Type logFile_t = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.LogFileEntry");
            Type regExportFile_t = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.RegExportEntry");
            Type baseLogFile_t = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.BaseLogFileEntry");

            Type type = obj.GetType();
            if (type == logFile_t || type.BaseType == logFile_t)
            {
                logFile = new LogFileEntry(obj);
            }
            else if (type == regExportFile_t || type.BaseType == regExportFile_t)
            {
                logFile = new RegExportEntry(obj);
            }
            else if (type == baseLogFile_t || type.BaseType == baseLogFile_t)
            {
                logFile = new BaseLogFileEntry(obj);
            }
            else
            {
                throw new ApplicationException(string.Format("Unknown BugTrap type: {0}.", obj.GetType().ToString()));
            }

            return logFile;
        }
    }
}
