using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Meltavex.Utilities
{
    /// <summary>
    /// Watches a folder in the background: every few seconds the files matching the pattern are
    /// handed to the processor, up to <see cref="ConcurrencyLevel"/> at a time. Files the processor
    /// leaves in place (e.g. after a failure) come again on the next scan.
    /// </summary>
    public class DirScan
    {
        private static readonly TimeSpan ScanInterval = TimeSpan.FromSeconds(10);

        private readonly string _path;
        private readonly string _searchPattern;
        private readonly IFileProcessor _processor;
        private readonly bool _createPath;
        private readonly bool _oldestFirst;
        private Timer _timer;
        private int _scanning;

        public DirScan(string path, string searchPattern, IFileProcessor processor, bool createPath)
            : this(path, searchPattern, processor, createPath, false)
        {
        }

        /// <param name="createPath">Create the folder when it does not exist.</param>
        /// <param name="oldestFirst">Hand the files over in the order they were written.</param>
        public DirScan(string path, string searchPattern, IFileProcessor processor, bool createPath, bool oldestFirst)
        {
            if (processor == null)
                throw new ArgumentNullException("processor");

            _path = path;
            _searchPattern = searchPattern;
            _processor = processor;
            _createPath = createPath;
            _oldestFirst = oldestFirst;
            ConcurrencyLevel = Environment.ProcessorCount;
        }

        public event EventHandler<StatusUpdateArgs> StatusUpdate;

        public event EventHandler<ErrorArgs> ErrorOccurred;

        /// <summary>
        /// How many files are processed at the same time.
        /// </summary>
        public int ConcurrencyLevel { get; set; }

        public void Start()
        {
            if (_createPath)
                Directory.CreateDirectory(_path);
            if (_timer == null)
                _timer = new Timer(state => Scan(), null, TimeSpan.Zero, ScanInterval);
        }

        /// <summary>
        /// Number of files waiting in the folder.
        /// </summary>
        public int GetAllFilesCount()
        {
            return Directory.Exists(_path) ? Directory.GetFiles(_path, _searchPattern).Length : 0;
        }

        /// <summary>
        /// One pass over the folder; a pass still running makes the next one skip.
        /// </summary>
        private void Scan()
        {
            if (Interlocked.Exchange(ref _scanning, 1) == 1)
                return;
            try
            {
                if (!Directory.Exists(_path))
                    return;

                string[] files = Directory.GetFiles(_path, _searchPattern);
                if (_oldestFirst)
                    files = files.OrderBy(File.GetLastWriteTimeUtc).ToArray();

                var options = new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, ConcurrencyLevel) };
                Parallel.ForEach(files, options, Process);
            }
            catch (Exception e)
            {
                OnError(string.Format("Error scanning {0}.", _path), e);
            }
            finally
            {
                Interlocked.Exchange(ref _scanning, 0);
            }
        }

        private void Process(string file)
        {
            try
            {
                var statusUpdate = StatusUpdate;
                if (statusUpdate != null)
                    statusUpdate(this, new StatusUpdateArgs(string.Format("Processing {0}.", file)));
                _processor.Process(file);
            }
            catch (Exception e)
            {
                OnError(string.Format("Error processing {0}.", file), e);
            }
        }

        private void OnError(string message, Exception exception)
        {
            var errorOccurred = ErrorOccurred;
            if (errorOccurred != null)
                errorOccurred(this, new ErrorArgs(message, exception));
        }

        public class StatusUpdateArgs : EventArgs
        {
            public StatusUpdateArgs(string message)
            {
                Message = message;
            }

            public string Message { get; private set; }
        }

        public class ErrorArgs : EventArgs
        {
            public ErrorArgs(string message, Exception exception)
            {
                Message = message;
                Exception = exception;
            }

            public string Message { get; private set; }

            public Exception Exception { get; private set; }
        }
    }
}
