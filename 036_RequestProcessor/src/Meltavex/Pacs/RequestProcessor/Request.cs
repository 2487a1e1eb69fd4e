/*
 * Runs one unit of work as a small state machine and reports its end once through the Completed
 * event. Execute moves the request from Pending to Executing, calls the subclass's DoExecute, then
 * moves to the state that the returned RequestResult names; Cancel may move a Pending or Executing
 * request to Cancelled. Every transition goes through SetState, which checks and writes the state
 * under mLock and then raises Completed outside the lock for Completed, Cancelled and Error.
 * mDoneEvent is unsignaled only while DoExecute runs, so Cancel and Dispose wait for running work.
 * Timings go to an optional counter updater.
 */
namespace Meltavex.Pacs.RequestProcessor
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;
    using Meltavex.Common.ComponentModel;

    /// <summary>
    /// Represents an asynchronous operation which can be extended for
    /// easy intergration into a request processor.
    /// </summary>
    /// <seealso cref="DelegateRequest"/>
    public abstract class Request : Model, IRequest
    {
        #region Member Variables 

        /// <summary>
        /// Set by the first DoneOrError call; a second call throws, so Completed is raised at most
        /// once.
        /// </summary>
        private bool isCompleted;
        /// <summary>
        /// Created signaled so that Cancel and Dispose don't block on a request whose DoExecute
        /// never started.
        /// </summary>
        private ManualResetEvent mDoneEvent;
        /// <summary>
        /// Backing field for StateData: the exception, the return value, or null after a cancel.
        /// </summary>
        private object mDone;
        /// <summary>
        /// Guards the state and the completion flag; SetState holds it for the whole check and
        /// assignment, including a cancel's wait.
        /// </summary>
        private object mLock;
        private RequestState state;
        private bool cancelPending;
        /// <summary>
        /// Null unless SetExecutionMonitor was called, as RequestExecutionContext.ExecuteRequest
        /// does; every counter update checks for null first.
        /// </summary>
        private PerformanceCounterUpdater executionMonitor;
        private ProgressChangedEventHandler progressChanged;
        private AsyncCompletedEventHandler completedHandler;

        #endregion Member Variables

        /// <summary>
        /// Performs the work of the request.
        /// </summary>
        protected abstract RequestResult DoExecute();

        #region Constructors 

        /// <summary>
        /// Constructs a new Request.
        /// </summary>
        public Request()
        {
            mLock = new object();
            mDoneEvent = new ManualResetEvent(true);
            // Pending is reached only if the initial state reads as RequestState.Unknown; reaching
            // Pending raises no Completed event.
            SetState(RequestState.Pending, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Waits for any running DoExecute and raises Completed as cancelled if the request
                // had not yet finished.
                Cancel();
                mDoneEvent.WaitOne();
                mDoneEvent.Dispose();
                mDoneEvent = null;
                mDone = null;
                mLock = null;
            }
            base.Dispose(disposing);
        }
        #endregion Constructors

        #region Properties 

        /// <summary>
        /// The current <see cref="RequestState"/>.
        /// </summary>
        public RequestState State
        {
            get 
            {
                // Locks so that callers see only a state that SetState has finished writing.
                lock (mLock) 
                { 
                    return state; 
                } 
            }
            // No lock here: only SetState calls this, and it already holds mLock.
            private set 
            { 
                state = value;
            }
        } 
    
        /// <summary>
        /// Computes the result of a particular state change.  A null value 
        /// indicates a state change without associated data.
        /// </summary>
        public object StateData 
        { 
            get 
            { 
                lock (mLock) 
                { 
                    return mDone; 
                } 
            } 
            // Unlocked; only DoneOrError writes it, before Completed is raised, so handlers see
            // the new value.
            private set 
            { 
                mDone = value;
            }
        } 

        /// <summary>
        /// True if a cancel is in progress. False otherwise.
        /// </summary>
        protected bool CancelRequestPending
        {
            // Reads true only while a Cancel waits for DoExecute to return, so a DoExecute
            // override can poll it to stop early.
            get
            {
                return cancelPending;
            }
            set
            {
                cancelPending = value;
            }
        }

        /// <summary>
        /// Returns the counter updater associated with this request instance, or null if none is set.
        /// </summary>
        internal PerformanceCounterUpdater GetExecutionMonitor()
        {
            return executionMonitor;
        }
        
        /// <summary>
        /// Associates a counter updater with this request instance.
        /// </summary>
        /// <param name="monitor"></param>
        internal void SetExecutionMonitor(PerformanceCounterUpdater monitor)
        {
            executionMonitor = monitor;
        }
        #endregion Properties

        #region IRequest Implementation 

        /// <see cref="IRequest.Execute()"/>
        void IRequest.Execute()
        {
            // requestStopwatch spans the whole call, including the Completed handlers run from
            // SetState; executionTimeStopwatch covers only DoExecute.
            var requestStopwatch = new Stopwatch();
            var executionTimeStopwatch = new Stopwatch();
            requestStopwatch.Start();
            try
            {
                // Fails when the request is not Pending, for example when it was already
                // cancelled; nothing runs then, but the finally block still records 0 ms execution
                // time.
                if (SetState(RequestState.Executing, null))
                {
                    executionTimeStopwatch.Start();
                    // Unsignaled from here until DoExecute returns, which makes a concurrent
                    // Cancel wait inside SetState.
                    mDoneEvent.Reset();
                    RequestResult result = DoExecute();
                    mDoneEvent.Set();
                    executionTimeStopwatch.Stop();
                    // A status of Completed, Error or Cancelled ends the request, while Pending or
                    // Executing is refused and raises nothing; if a Cancel won during DoExecute,
                    // the state is already Cancelled and this call changes nothing.
                    SetState(result.Status, result.ReturnValue);
                }
            }
            catch(Exception ex)
            {
                executionTimeStopwatch.Stop();
                mDoneEvent.Set();
                // Also reached when a Completed handler throws; the state has then left Executing,
                // so this change to Error is refused and Completed is not raised again.
                SetState(RequestState.Error, ex);
            }
            finally
            {
                requestStopwatch.Stop();
                // Counters are written only when a monitor is attached, with the elapsed
                // milliseconds cast to UInt64.
                if (GetExecutionMonitor() != null)
                {
                    GetExecutionMonitor().SetCounter("Execution Processing Time",
                        (UInt64)executionTimeStopwatch.ElapsedMilliseconds);
                    GetExecutionMonitor().SetCounter("Request Processing Time",
                        (UInt64)requestStopwatch.ElapsedMilliseconds);
                }
            }
        }

        #endregion IRequest Implementation

        #region Methods 

        /// <summary>
        /// Cancel the request.
        /// </summary>
        public void Cancel()
        {
            // Succeeds only from Pending or Executing; from Executing it first waits for DoExecute
            // to return, then raises Completed with Cancelled set.
            SetState(RequestState.Cancelled, null);
        }
        #endregion Methods

        #region Events 

        /// <see cref="IRequest.ProgressChanged"/>
        public event ProgressChangedEventHandler ProgressChanged
        {
            add
            {
                ProgressChangedEventHandler handler = progressChanged;
                ProgressChangedEventHandler prevHandler;
                // Lock-free add: the compare-and-swap is retried until no other thread replaced
                // the delegate between the read and the exchange.
                do
                {
                    prevHandler = handler;
                    ProgressChangedEventHandler newHandler = (ProgressChangedEventHandler)Delegate.Combine(prevHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref progressChanged, newHandler, handler);
                }
                while (handler != prevHandler);
            }
            remove
            {
                ProgressChangedEventHandler handler = progressChanged;
                ProgressChangedEventHandler prevHandler;
                // Same retry loop as add, using Delegate.Remove.
                do
                {
                    prevHandler = handler;
                    ProgressChangedEventHandler newHandler = (ProgressChangedEventHandler)Delegate.Remove(prevHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref progressChanged, newHandler, handler);
                }
                while (handler != prevHandler);
            }
        }

        /// <see cref="IRequest.Completed"/>
        public event AsyncCompletedEventHandler Completed
        {
            add
            {
                AsyncCompletedEventHandler handler = completedHandler;
                AsyncCompletedEventHandler prevHandler;
                // Same compare-and-swap loop as ProgressChanged.
                do
                {
                    prevHandler = handler;
                    AsyncCompletedEventHandler newHandler = (AsyncCompletedEventHandler)Delegate.Combine(prevHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref completedHandler, newHandler, handler);
                }
                while (handler != prevHandler);
            }
            remove
            {
                AsyncCompletedEventHandler handler = completedHandler;
                AsyncCompletedEventHandler prevHandler;
                do
                {
                    prevHandler = handler;
                    AsyncCompletedEventHandler newHandler = (AsyncCompletedEventHandler)Delegate.Remove(prevHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref completedHandler, newHandler, handler);
                }
                while (handler != prevHandler);
            }
        }

        /// <summary>
        /// Subclasses call this to report progress; delivery is left to DispatchEvent inherited
        /// from Model.
        /// </summary>
        protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
        {
            DispatchEvent(progressChanged, e);
        }

        private void OnCompleted(AsyncCompletedEventArgs e)
        {
            DispatchEvent(completedHandler, e);
        }

        #endregion Events

        #region State Functions 

        /// <summary>
        /// Changes the <see cref="Request"/>'s state based on the 
        /// current state.  The Request must be in a valid state to 
        /// change to the new state.
        /// </summary>
        /// <param name="newState"></param>
        /// <param name="retVal"></param>
        /// <returns>
        /// True if the state change occurs, otherwise false.
        /// </returns>
        private bool SetState(RequestState newState, object retVal)
        {
            // Stays false for a value that no case handles, so an unrecognised state is never
            // stored.
            bool stateChanged = false;
            // The transition check and the assignment share one lock, so two threads cannot both
            // leave the same state.
            lock (mLock)
            {
                switch (newState)
                {
                    case RequestState.Pending:
                        stateChanged = ChangeToPending();
                        break;
                    case RequestState.Executing:
                        stateChanged = ChangeToExecuting();
                        break;
                    case RequestState.Completed:
                        stateChanged = ChangeToCompleted();
                        break;
                    case RequestState.Cancelled:
                        stateChanged = ChangeToCancelled();
                        break;
                    case RequestState.Error:
                        stateChanged = ChangeToError();
                        break;
                    default:
                        break;
                }
                if (stateChanged)
                {
                    State = newState;
                }
            }
            // Completed is raised after the lock is released, so handlers can read State and
            // StateData without blocking.
            if (stateChanged)
            {
                switch (newState)
                {
                    case RequestState.Cancelled:
                        DoneOrError(null, true, null);
                        break;
                    case RequestState.Completed:
                        DoneOrError(null, false, retVal);
                        break;
                    case RequestState.Error:
                        // Only an Exception is kept; for any other value ex is null and StateData
                        // becomes null.
                        DoneOrError(retVal as Exception, false, null);
                        break;
                }
            }
            return stateChanged;
        }

        private bool ChangeToPending()
        {
            // Allowed only from Unknown, so a DoExecute result of Pending is refused.
            return State == RequestState.Unknown;
        }

        private bool ChangeToExecuting()
        {
            return State == RequestState.Pending;
        }

        private bool ChangeToCompleted()
        {
            return State == RequestState.Executing;
        }

        private bool ChangeToCancelled()
        {
            // Runs under mLock: the flag stays raised while this waits for a running DoExecute,
            // and the state is checked only after it returns.
            CancelRequestPending = true;
            mDoneEvent.WaitOne();
            CancelRequestPending = false;
            // A cancel during DoExecute therefore always wins: Execute's own SetState waits for
            // mLock and then finds the state already Cancelled.
            return (State == RequestState.Pending || 
                State == RequestState.Executing);
        }
        
        private bool ChangeToError()
        {
            return State == RequestState.Executing;
        }

        #endregion State Functions

        #region Done/Error Handlers 

        private void DoneOrError(
            Exception ex, 
            bool wasCancelled, 
            object retVal)
        {
            lock (mLock)
            {
                // Make sure the Completed event isn't raised twice
                if (this.isCompleted)
                {
                    throw new InvalidOperationException("The Completed event has already been raised.");
                }
                this.isCompleted = true;
            }
            if (ex != null)
            {
                // Make the exception the state data           
                StateData = ex;
            }
            else if (wasCancelled)
            {
                // Null for state data
                StateData = null;
            }
            else
            {
                // Use the retVal as the state data
                StateData = retVal;
            }
            var callbackSw = new Stopwatch();
            callbackSw.Start();
            // The return value travels as AsyncCompletedEventArgs.UserState; the error and cancel
            // cases pass null there.
            OnCompleted(new AsyncCompletedEventArgs(ex, wasCancelled, retVal));
            callbackSw.Stop();

            if (GetExecutionMonitor() != null)
            {
                // Records how long the Completed handlers took, in milliseconds.
                GetExecutionMonitor().SetCounter("Completed Processing Time",
                    (UInt64)callbackSw.ElapsedMilliseconds);
            }
        }

        #endregion Done/Error Handlers 

    }
}
