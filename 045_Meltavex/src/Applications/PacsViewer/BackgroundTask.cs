using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;

// note: remember to use the Viewer.Resources project resource file (Strings.resx)
// for resource string files
namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Base class for tasks performed on a background thread.
    /// </summary>
    public abstract class BackgroundTask : IDisposable
    {
        public class StatusUpdateArgs : EventArgs
        {
            public string Message;

            public StatusUpdateArgs(string message)
            {
                Message = message;
            }
        }

        public class AsynchronousErrorArgs : EventArgs
        {
            public Exception Exception;
            public string Message;

            public AsynchronousErrorArgs(string message, Exception ex)
            {
                Message = message;
                Exception = ex;
            }
        }

        public event EventHandler<StatusUpdateArgs> StatusUpdate;
        public event EventHandler<AsynchronousErrorArgs> AsynchronousErrorOccurred;
        /// <summary>
        /// Shared across all subclasses and threads with no locking; instances stay listed until
        /// Dispose is called.
        /// </summary>
        protected static ArrayList instances = new ArrayList();
        private Thread thread;
        protected string callingThread;
        protected ManualResetEvent exitEvent = new ManualResetEvent(false);


        /// <summary>
        /// The thread is created but not started; callers choose Start or Run.
        /// </summary>
        protected BackgroundTask(string name)
        {
            thread = new Thread(ThreadProc);
            thread.Name = name;
            thread.Priority = ThreadPriority.BelowNormal;
            // Records the creating thread's name, which is null for unnamed threads.
            callingThread = Thread.CurrentThread.Name;
            instances.Add(this);
        }

        public ThreadPriority Priority
        {
            get { return thread.Priority; }
            // Valid only before the thread finishes; ThreadStateException is possible afterwards.
            set { thread.Priority = value; }
        }

        public void Dispose()
        {
            instances.Remove(this);
        }


        protected abstract void Work();

        /// <summary>
        /// Background task offers two paths to do work:
        /// 1. Start - run it in the background thread
        /// 2. Run - run it on the calling thread
        /// </summary>
        public void Run()
        {
            // Runs Work synchronously on the caller; errors still surface through
            // AsynchronousErrorOccurred, not as exceptions.
            ThreadProc();
        }

        /// <summary>
        /// Background task offers two paths to do work:
        /// 1. Start - run it in the background thread
        /// 2. Run - run it on the calling thread
        /// </summary>
        public void Start()
        {
            // A Thread can be started only once; a second Start throws ThreadStateException.
            thread.Start();
        }


        public void Stop()
        {
            // Only signals; Work must watch exitEvent for this to have any effect.
            exitEvent.Set();
        }

        public void WaitForExit()
        {
            // Blocks forever if the thread was never started? No: Join on an unstarted thread
            // throws ThreadStateException.
            thread.Join();
        }

        public bool WaitForExit(int msTimeout)
        {
            return thread.Join(msTimeout);
        }

        /// <summary>
        /// Stop all currently instantiated background tasks
        /// </summary>
        public static void EndAllTasks()
        {
            // Enumerating the ArrayList throws if another thread adds or disposes a task during
            // the loop.
            foreach (object task in instances)
            {
                ((BackgroundTask)task).Stop();
            }
        }

        protected void OnErrorOccurred(string message, Exception ex)
        {
            // Handlers run on whichever thread raised the event, often the background thread, so
            // UI handlers must marshal to the UI thread.
            if (AsynchronousErrorOccurred != null)
            {
                AsynchronousErrorOccurred(this, new AsynchronousErrorArgs(message, ex));
            }
        }

        protected void OnStatusUpdate(string message)
        {
            if (StatusUpdate != null)
            {
                StatusUpdate(this, new StatusUpdateArgs(message));
            }
        }


        /// <summary>
        /// Actual thread procedure.
        /// </summary>
        private void ThreadProc()
        {
            try
            {
                Work();
            }
            catch (Exception ex)
            {
                // Catches everything so an exception in Work never escapes the thread and ends the
                // process.
                OnErrorOccurred(string.Format(Strings.BackgroundTask0001, thread.Name), ex);
            }
        }
    }
}
