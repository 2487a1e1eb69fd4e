using System;
using System.Diagnostics;
using Meltavex.Instrumentation;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// A named piece of viewer work, scoped by a using block: its start and, on Dispose, its
    /// duration in milliseconds are written to the log, with the study context when one is given.
    /// </summary>
    internal sealed class Activity : IDisposable
    {
        private readonly string _name;
        private readonly Logging.Context _context;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private bool _disposed;

        public Activity(string name) : this(name, null)
        {
        }

        public Activity(string name, Logging.Context context)
        {
            _name = name;
            _context = context;
            Logging.Default.Verbose(string.Format("{0} started", _name), (object)null, _context);
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            _stopwatch.Stop();
            Logging.Default.Verbose(string.Format("{0} took {1} ms", _name, _stopwatch.ElapsedMilliseconds), (object)null, _context);
        }
    }
}
