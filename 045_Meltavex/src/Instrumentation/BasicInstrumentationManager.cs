using System;
using System.Diagnostics;
using System.Globalization;

namespace Meltavex.Instrumentation
{
    /// <summary>
    /// Carries the entries of a Logging object to the trace, where the program's trace listeners
    /// (for example the debug trace log file) write them. An entry names where it came from: this
    /// machine, or the server address the manager was made for.
    /// </summary>
    public class BasicInstrumentationManager : IDisposable
    {
        private static readonly object WriteLock = new object();

        /// <summary>
        /// A manager for entries of this machine.
        /// </summary>
        public BasicInstrumentationManager()
        {
            Source = Environment.MachineName;
        }

        /// <summary>
        /// A manager for entries that concern the server at the given address.
        /// </summary>
        public BasicInstrumentationManager(string ipAddress, int port)
        {
            Source = String.Format(CultureInfo.InvariantCulture, "{0}:{1}", ipAddress, port);
        }

        /// <summary>
        /// Where the entries come from, as written in each line.
        /// </summary>
        public string Source { get; private set; }

        /// <summary>
        /// Writes one entry as a line of the trace: time, kind, source and text.
        /// </summary>
        public void Write(TraceEventType eventType, string text)
        {
            string line = String.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}] {3}",
                DateTime.Now, eventType, Source, text);

            lock (WriteLock)
            {
                Trace.WriteLine(line);
            }
        }

        public void Dispose()
        {
            lock (WriteLock)
            {
                Trace.Flush();
            }
        }
    }
}
