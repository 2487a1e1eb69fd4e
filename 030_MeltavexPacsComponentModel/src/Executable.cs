using System;
using System.Linq;
using System.ComponentModel;
using Meltavex.Common.ComponentModel;
using Meltavex.Instrumentation;

namespace Meltavex.Pacs.ComponentModel
{
    /// <summary>
    /// Runs OnExecute either synchronously or on a delegate thread pool thread, reporting
    /// completion through Completed for asynchronous runs.
    /// </summary>
    public abstract class Executable : PacsComponent, IExecutable
    {
        /// <summary>
        /// Delegate used to wrap an asynchronous operation. Utilizes BeginInvoke() method.
        /// </summary>
        /// <param name="execParams"></param>
        private delegate void ExecuteDelegate(object execParams);

        #region Attributes (5)

        private bool _isAsyncOp = false;

        private bool _completedFired = false;

        /// <summary>
        /// Guards the busy and cancel flags, which are read from both the caller's thread and the
        /// worker thread.
        /// </summary>
        private object _exec_lock;

        private bool _isBusy = false;

        private bool _cancelled = false;

        #endregion Attributes

        #region Constructors (1)

        /// <summary>
        /// CTOR.
        /// </summary>
        /// <param name="container">Container to add this object to.</param>
        public Executable(IContainer container = null)
        {
            if (container != null)
            {
                container.Add(this);
            }

            _exec_lock = new object();
        }

        #endregion Constructors

        #region Abstract Methods (1)

        /// <summary>
        /// Override method to be used to implement the logic of the implementing class.
        /// </summary>
        /// <param name="execParams">Parameters (arguments) passed in to base object.</param>
        protected abstract void OnExecute(object execParams);

        #endregion Abstract Methods

        #region IExecutable Members (3)

        /// <summary>
        /// Indicates whether or not this operation is still running.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                lock (_exec_lock)
                {
                    return _isBusy;
                }
            }

            // The check is done outside the lock, so two threads may both see a change; the
            // notification is raised outside the lock.
            private set
            {
                if (value != _isBusy)
                {
                    lock (_exec_lock)
                    {
                        _isBusy = value;
                    }

                    OnPropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// Cancel the executable. This flag will be used by a derived class in it's execution loop or methods. 
        /// </summary>
        protected virtual bool ExecutionCancelled
        {
            get
            {
                lock (_exec_lock)
                {
                    return _cancelled;
                }
            }

            set
            {
                if (value != _cancelled)
                {
                    lock (_exec_lock)
                    {
                        _cancelled = value;
                    }
                }
            }
        }

        /// <summary>
        /// Invoked for both synchronous and asyncrhonous execution types.
        /// </summary>
        /// <param name="execParams">Parameter to pass into the object.</param>
        public void Execute(object execParams)
        {
            // A synchronous call clears an old cancel request, but an asynchronous run keeps any
            // cancel made after ExecuteAsync began.
            if (!_isAsyncOp)
            {
                ExecutionCancelled = false;
            }

            Exception exception = null;
            MetricTimer timer = CreateMetricTimer(String.Format("\n\tExecuting: {0}\n\tParams: {1}", GetType().Name.ToString(), execParams == null ? String.Empty : execParams.ToString()));

            // Need to manually stop timer in case of a cancel.
            timer.Start();

            // Exceptions from OnExecute are captured and handed to ExecutionCompleted, never
            // rethrown; a synchronous caller only sees them logged.
            try
            {
                // If cancelled before start, OnExecute is skipped but completion still runs and
                // reports the cancelled flag.
                if (!ExecutionCancelled)
                {
                    // Call the virtual method to have an implementation performed.
                    OnExecute(execParams);
                }
            }
            catch (Exception ex) 
            {
                exception = ex;
            }
            finally
            {
                timer.Stop();
                ExecutionCompleted(exception, execParams);
            }
        }

        /// <summary>
        /// Asynchronous execute. Subscribe to Completed event to be informed of the operation being completed.
        /// </summary>
        /// <param name="execParams">Object to pass in to the asynchronous Execute method.</param>
        public void ExecuteAsync(Object execParams)
        {
            // First ensure that we're the current process running before we'll kick off a new one.
            if (IsBusy)
            {
                throw new InvalidOperationException("Only a single asynchronous operation allowed at a time.");
            }

            IsBusy = true;
            // Must be set before the worker starts, because Execute and ExecutionCompleted branch
            // on it.
            _isAsyncOp = true;
            ExecutionCancelled = false;
            _completedFired = false;

            ExecuteDelegate executeDelegate = new ExecuteDelegate(this.Execute);

            // Fire and forget: EndInvoke is never called, so a result or failure reaches the
            // caller only through Completed.
            IAsyncResult ar = executeDelegate.BeginInvoke(execParams, null, null);
        }

        /// <summary>
        /// Cancels the operation. Note, must implement the checking of ExecutionCancelled in the object.
        /// </summary>
        public void CancelAsync()
        {
            lock (_exec_lock)
            {
                if (IsBusy)
                {
                    ExecutionCancelled = true;
                }
            }
        }

        #endregion

        #region Events (2)

        /// <summary>
        /// Raised when this object has progress to report.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Raised when the Execute method has been completed.
        /// </summary>
        public event AsyncCompletedEventHandler Completed;

        #endregion

        #region Overidable Methods (3)

        /// <summary>
        /// Derived virtual method used to notify of progress message. Invoked by subclasses wishing to report progress on an asyncrhonous method.
        /// </summary>
        /// <param name="e">Contains information about the asynchronous process progress.</param>
        protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
        {
            // Progress after Completed is refused. The flag is reset only by ExecuteAsync, so
            // after one asynchronous run a later synchronous run also throws here.
            if (_completedFired == true)
            {
                throw new InvalidOperationException("Completed has been fired previously for this task.");
            }

            DispatchEvent(ProgressChanged, e);
        }

        /// <summary>
        /// Derived virtual method used to indication the execution of this Executable object is complete.
        /// </summary>
        /// <param name="e">Contains information about the execution result.</param>
        protected virtual void OnCompleted(AsyncCompletedEventArgs e)
        {
            // Completed fires at most once per asynchronous run; a second call throws.
            if (_completedFired == true)
            {
                throw new InvalidOperationException("Completed has been fired previously for this task.");
            }
            
            _completedFired = true;

            DispatchEvent(Completed, e);
        }

        /// <summary>
        /// Derived virtual Method used to create the strongly-typed AsyncCompletedEventArgs class.
        /// </summary>
        /// <param name="ex">Exception object to include as part of the completed event args.</param>
        /// <param name="cancelled">Flag indicating the last execution request was cancelled.</param>
        /// <param name="userState">Strongly typed user state object.</param>
        /// <returns>Strongly typed AsyncCompletedEventArgs object.</returns>
        protected virtual AsyncCompletedEventArgs GetCompletedEventArgs(Exception ex, bool cancelled, object userState)
        {
            return new AsyncCompletedEventArgs(ex, cancelled, userState);
        }
        #endregion

        #region Private Methods (1)

        /// <summary>
        /// Callback invoked after the execution has been completed and all processing has happened.
        /// </summary>
        /// <param name="e">Any exception associated with running Execute().</param>
        /// <param name="userState">The params passed in from Execute().</param>
        private void ExecutionCompleted(Exception e, object userState)
        {
            // We have exited the executable.
            if (_isAsyncOp)
            {
                // Busy is cleared before Completed is raised, so a handler may start a new run.
                IsBusy = false;
                _isAsyncOp = false;

                // Failures from a Completed handler are reported and logged rather than thrown on
                // the worker thread.
                try
                {
                    OnCompleted(GetCompletedEventArgs(e, ExecutionCancelled, userState));
                }
                catch (Exception ex)
                {
                    // Report exceptions reported back to here as system failures that need to be looked at.
                    ex.CreateMeltavexExceptionReport(userState);
                    OnLogRequest(new LogRequestEventArgs("Error occurred while processing Completed event.", LogLevel.Error, ex, null));
                }
            }
            else
            {
                Logging.Context context = new Logging.Context();
                context.Add("IsAsyncOp", _isAsyncOp.ToString());

                // If there is an exception caught by this method that was not reported by Execute() method.
                if (e != null && !e.ContainsMeltavexExceptionReport())
                {
                    // Ensure we at least have a report on the exception that was encountered.
                    e.CreateMeltavexExceptionReport(userState);
                }

                if (e != null)
                {
                    Logging.LogExceptionReport("Executable.ExecutionCompleted()", e, null, context);
                }
            }
        }

        #endregion
    } 
}
