using System;
using System.Diagnostics;
using System.IO;

namespace Meltavex.Common.CrashLogger
{
    /// <summary>
    /// Provides a custom TraceListener that defines a TraceListener object that directs tracing or debugging 
    /// output to BugTrap logs.
    /// </summary>
    public class DebugTraceLog : TraceListener
    {
        private const string TraceListenerBaseName = "DebugTraceLog";

        private LogFile _logFile;

        /// <summary>
        /// The file is opened as Stream at Verbose level and cleared, so each listener starts with
        /// an empty file. The listener registers itself with Trace.Listeners before returning.
        /// </summary>
        public DebugTraceLog(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }

            _logFile = new LogFile(fileName, LogFormatType.Stream) { LogLevel = LogLevelType.Verbose };
            _logFile.Clear();

            // Set TraceListener name
            Name = ToString();
            // Name must be set before adding, because Dispose removes the listener by the same
            // ToString value. For example, logs\trace.log gives DebugTraceLog.trace.log.
            Trace.Listeners.Add(this);
        }

        /// <summary>
        /// Removal by name calls ToString, which reads _logFile, so it must run before _logFile is
        /// cleared below.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Remove the DebugLog from the Trace listeners
            Trace.Listeners.Remove(ToString());

            // Close the Trace file
            _logFile.Flush();
            _logFile.Close();
            // After this, FileName, WriteLine and ToString throw NullReferenceException.
            _logFile = null;
        }

        /// <summary>
        /// Returns the FileName of the wrapped LogFile object
        /// </summary>
        public string FileName
        {
            get { return _logFile.FileName; }
        }

        public LogFile LogFile
        {
            get { return _logFile; }
        }

        public override void Write(string message)
        {
            // Each Write call becomes its own Verbose entry. Partial writes are not joined into
            // one line.
            WriteLine(message);
        }

        public override void WriteLine(string message)
        {
            _logFile.Append(LogLevelType.Verbose, message);
        }

        public override string ToString()
        {
            return String.Format("{0}.{1}", TraceListenerBaseName, Path.GetFileName(_logFile.FileName));
        }
    }
}
