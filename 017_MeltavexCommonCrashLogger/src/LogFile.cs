using System;

namespace Meltavex.Common.CrashLogger
{
    /// <summary>
    /// Wraps a BugTrap LogFile by reflection. Flush and Insert are skipped for Stream files; the
    /// format is tracked in _logFormatType, which only the format-taking constructor and Open set.
    /// </summary>
    public class LogFile : IDisposable
    {
        /// <summary>
        /// Resolved once. If the type is missing, this stays null and every constructor then throws
        /// in CreateInstance.
        /// </summary>
        private static Type LogFileType { get; set; }
        private object LogFileInstance { get; set; }

        static LogFile()
        {
            LogFileType = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.LogFile");
        }

        public LogFile()
        {
            // Create an instance of the LogFile object from the BugTrap C++ wrapper
            LogFileInstance = Activator.CreateInstance(LogFileType);
        }

        /// <summary>
        /// The format of an existing handle is not known here, so _logFormatType stays Text and
        /// Flush and Insert are always forwarded.
        /// </summary>
        public LogFile(IntPtr handle)
        {
            // Create an instance of the LogFile object from the BugTrap C++ wrapper
            LogFileInstance = Activator.CreateInstance(LogFileType, handle);
        }

        /// <summary>
        /// The local value is converted to the BugTrap LogFormatType by number through
        /// Enum.ToObject. For example, Stream (3) becomes the wrapper value 3, so both enums must
        /// keep the same numbers.
        /// </summary>
        public LogFile(string fileName, LogFormatType logFormat)
        {
            Type logFormatType = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.LogFormatType");
            // Create an instance of the LogFile object from the BugTrap C++ wrapper
            LogFileInstance = Activator.CreateInstance(LogFileType, fileName, Enum.ToObject(logFormatType, logFormat));
            // Kept locally so that Flush and Insert can check the format without asking the
            // wrapper.
            _logFormatType = logFormat;
        }

        /// <summary>
        /// Field initializers run before constructor bodies, so constructors that do not set the
        /// format leave it as Text.
        /// </summary>
        private LogFormatType _logFormatType = LogFormatType.Text;

        //
        // Summary:
        //     Releases the log file.
        public void Dispose()
        {
            // The BugTrap object is released first, then the overridable Dispose(bool) runs. No
            // finalizer is declared here, so SuppressFinalize only matters to subclasses that add
            // one.
            LogFileType.GetMethod("Dispose", new Type[] { }).Invoke(LogFileInstance, null);
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Hook for subclasses. The wrapped BugTrap object has already been disposed by the public
        /// Dispose before this runs.
        /// </summary>
        protected virtual void Dispose(bool value)
        {
        }

        //
        // Summary:
        //     Gets or sets the default logging level.
        //
        // Returns:
        //     The default logging level.
        public LogLevelType DefaultLogLevel
        {
            get
            {
                // Read back by number. Verbose and All are both 5, so a level set to All reads
                // back as a value equal to Verbose.
                return (LogLevelType)Convert.ToInt32(LogFileType.GetProperty("DefaultLogLevel").GetValue(LogFileInstance, null));
            }
            set
            {
                LogFileType.GetProperty("DefaultLogLevel").SetValue(LogFileInstance, Enum.ToObject(LogFileType.GetProperty("DefaultLogLevel").PropertyType, value), null);
            }
        }
        //
        // Summary:
        //     Gets the log file name.
        //
        // Returns:
        //     The log file name.
        public string FileName
        {
            get
            {
                return Convert.ToString(LogFileType.GetProperty("FileName").GetValue(LogFileInstance, null));
            }
        }
        //
        // Summary:
        //     Gets the log file handle.
        //
        // Returns:
        //     The log file handle.
        public IntPtr Handle
        {
            get
            {
                // A direct cast, not Convert: the wrapper property must return a boxed IntPtr,
                // otherwise this throws InvalidCastException.
                return (IntPtr)LogFileType.GetProperty("Handle").GetValue(LogFileInstance, null);
            }
        }
        //
        // Summary:
        //     Gets or sets the log echo type.
        //
        // Returns:
        //     The log echo type.
        public LogEchoType LogEchoMode
        {
            get
            {
                return (LogEchoType)Convert.ToInt32(LogFileType.GetProperty("LogEchoMode").GetValue(LogFileInstance, null));
            }
            set
            {
                LogFileType.GetProperty("LogEchoMode").SetValue(LogFileInstance, Enum.ToObject(LogFileType.GetProperty("LogEchoMode").PropertyType, value), null);
            }
        }
        //
        // Summary:
        //     Gets or sets the log flags.
        //
        // Returns:
        //     The log flags.
        public LogFlagsType LogFlags
        {
            get
            {
                return (LogFlagsType)Convert.ToInt32(LogFileType.GetProperty("LogFlags").GetValue(LogFileInstance, null));
            }
            set
            {
                LogFileType.GetProperty("LogFlags").SetValue(LogFileInstance, Enum.ToObject(LogFileType.GetProperty("LogFlags").PropertyType, value), null);
            }
        }
        //
        // Summary:
        //     Gets or sets the log level.
        //
        // Returns:
        //     The log level.
        public LogLevelType LogLevel
        {
            get
            {
                return (LogLevelType)Convert.ToInt32(LogFileType.GetProperty("LogLevel").GetValue(LogFileInstance, null));
            }
            set
            {
                LogFileType.GetProperty("LogLevel").SetValue(LogFileInstance, Enum.ToObject(LogFileType.GetProperty("LogLevel").PropertyType, value), null);
            }
        }
        //
        // Summary:
        //     Gets or sets the file size in bytes.
        //
        // Returns:
        //     The file size in bytes.
        public int LogSizeInBytes
        {
            get
            {
                return Convert.ToInt32(LogFileType.GetProperty("LogSizeInBytes").GetValue(LogFileInstance, null));
            }
            set
            {
                LogFileType.GetProperty("LogSizeInBytes").SetValue(LogFileInstance, value, null);
            }
        }
        //
        // Summary:
        //     Gets or sets the file size in entries.
        //
        // Returns:
        //     The file size in entries.
        public int LogSizeInEntries
        {
            get
            {
                return Convert.ToInt32(LogFileType.GetProperty("LogSizeInEntries").GetValue(LogFileInstance, null));
            }
            set
            {
                LogFileType.GetProperty("LogSizeInEntries").SetValue(LogFileInstance, value, null);
            }
        }
        //
        // Summary:
        //     Appends entry to the log file.
        //
        // Parameters:
        //   entry:
        //     The log entry message text.
        public void Append(string entry)
        {
            // Each Append overload is matched by its exact signature. GetMethod with the name
            // alone would throw AmbiguousMatchException, because Append is overloaded.
            LogFileType.GetMethod("Append", new Type[] { typeof(string) }).Invoke(LogFileInstance, new object[] { entry });
        }
        //
        // Summary:
        //     Appends entry to the log file.
        //
        // Parameters:
        //   logLevel:
        //     The log entry message level.
        //
        //   entry:
        //     The log entry message text.
        public void Append(LogLevelType logLevel, string entry)
        {
            // The BugTrap LogLevelType is resolved on every call so the right overload can be
            // picked. If it is missing, the type array holds null and GetMethod throws
            // ArgumentNullException.
            Type logLevelType = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.LogLevelType");
            LogFileType.GetMethod("Append", new Type[] { logLevelType, typeof(string) }).Invoke(LogFileInstance, new object[] { Enum.ToObject(logLevelType, logLevel), entry });
        }
        //
        // Summary:
        //     Appends entry to the log file.
        //
        // Parameters:
        //   format:
        //     The log entry format control string.
        //
        //   args:
        //     The log entry format control string arguments.
        public void Append(string format, params object[] args)
        {
            // args is passed as one element, so the wrapper receives the array itself rather than
            // its items spread out.
            LogFileType.GetMethod("Append", new Type[] { typeof(string), typeof(object[]) }).Invoke(LogFileInstance, new object[] { format, args });
        }
        //
        // Summary:
        //     Appends entry to the log file.
        //
        // Parameters:
        //   logLevel:
        //     The log entry message level.
        //
        //   format:
        //     The log entry format control string.
        //
        //   args:
        //     The log entry format control string arguments.
        public void Append(LogLevelType logLevel, string format, params object[] args)
        {
            Type logLevelType = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.LogLevelType");
            LogFileType.GetMethod("Append", new Type[] { logLevelType, typeof(string), typeof(object[]) }).Invoke(LogFileInstance, new object[] { Enum.ToObject(logLevelType, logLevel), format, args } );
        }
        //
        // Summary:
        //     Attaches this instance of BugTrap.LogFile to a file already created elsewhere.
        //
        // Parameters:
        //   handle:
        //     The handle to the existing log file. You can either directly download this log file
        //     from an existing BugTrap log file instance, or you can first open or create a new
        //     log file of any format and then retrieve its handle.
        public void Attach(IntPtr handle)
        {
            // Looking up by name alone works only while the wrapper has a single Attach method.
            LogFileType.GetMethod("Attach").Invoke(LogFileInstance, new object[] { handle });
        }
        //
        // Summary:
        //     Clears the log file.
        public void Clear()
        {
            LogFileType.GetMethod("Clear").Invoke(LogFileInstance, null);
        }
        //
        // Summary:
        //     Closes the log file.
        public void Close()
        {
            LogFileType.GetMethod("Close").Invoke(LogFileInstance, null);
        }
        //
        // Summary:
        //     Detaches this log file object from the log file.
        public void Detach()
        {
            LogFileType.GetMethod("Detach").Invoke(LogFileInstance, null);
        }
        //
        // Summary:
        //     Flushes the log file.
        public void Flush()
        {
            // For Stream files nothing is forwarded. DebugTraceLog opens its file as Stream, so
            // its Flush call during disposal does nothing here.
            if (_logFormatType != LogFormatType.Stream)
            {
                LogFileType.GetMethod("Flush").Invoke(LogFileInstance, null);
            }
        }
        //
        // Summary:
        //     Inserts entry to the log file.
        //
        // Parameters:
        //   entry:
        //     The log entry message text.
        public void Insert(string entry)
        {
            // For Stream files every Insert overload returns without error, and the entry is not
            // written.
            if (_logFormatType != LogFormatType.Stream)
            {
                LogFileType.GetMethod("Insert", new Type[] { typeof(string) }).Invoke(LogFileInstance, new object[] { entry });
            }
        }
        //
        // Summary:
        //     Inserts entry to the log file.
        //
        // Parameters:
        //   logLevel:
        //     The log entry message level.
        //
        //   entry:
        //     The log entry message text.
        public void Insert(LogLevelType logLevel, string entry)
        {
            if (_logFormatType != LogFormatType.Stream)
            {
                Type logLevelType = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.LogLevelType");
                LogFileType.GetMethod("Insert", new Type[] { logLevelType, typeof(string) }).Invoke(LogFileInstance, new object[] { Enum.ToObject(logLevelType, logLevel), entry });
            }
        }
        //
        // Summary:
        //     Inserts entry to the log file.
        //
        // Parameters:
        //   format:
        //     The log entry format control string.
        //
        //   args:
        //     The log entry format control string arguments.
        public void Insert(string format, params object[] args)
        {
            if (_logFormatType != LogFormatType.Stream)
            {
                LogFileType.GetMethod("Insert", new Type[] { typeof(string), typeof(object[]) }).Invoke(LogFileInstance, new object[] { format, args });
            }
        }
        //
        // Summary:
        //     Inserts entry to the log file.
        //
        // Parameters:
        //   logLevel:
        //     The log entry message level.
        //
        //   format:
        //     The log entry format control string.
        //
        //   args:
        //     The log entry format control string arguments.
        public void Insert(LogLevelType logLevel, string format, params object[] args)
        {
            if (_logFormatType != LogFormatType.Stream)
            {
                Type logLevelType = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.LogLevelType");
                LogFileType.GetMethod("Insert", new Type[] { logLevelType, typeof(string), typeof(object[]) }).Invoke(LogFileInstance, new object[] { Enum.ToObject(logLevelType, logLevel), format, args });
            }
        }
        //
        // Summary:
        //     Opens the log file.
        //
        // Parameters:
        //   fileName:
        //     The name of the log file. If there is no extension in the name, the right default
        //     extension is appended.
        //
        //   logFormat:
        //     The logging format. When opening an existing file not created by BugTrap, use
        //     the Stream log format.
        public void Open(string fileName, LogFormatType logFormat)
        {
            LogFileType.GetMethod("Open").Invoke(LogFileInstance, new object[] { fileName, logFormat });
            // Set after the wrapper call, so a failed Open leaves the previous format in effect
            // for Flush and Insert.
            _logFormatType = logFormat;
        }
        public override string ToString()
        {
            return Convert.ToString(LogFileType.GetMethod("ToString").Invoke(LogFileInstance, null));
        }
    }
}
