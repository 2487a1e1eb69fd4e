using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Meltavex.Pacs.RequestProcessor;

/// <summary>
/// Executes requests on behalf of a request processor and reports whether it is active.
/// </summary>
internal sealed class RequestExecutionContext : IRequestExecutionContext
{
    #region Constants and Statics

    /// <summary>
    /// Request Execution Context identifier singleton.
    /// </summary>
    private static long nextRequestExecutionContextId;

    #endregion Constants and Statics

    #region Member Variables 

    /// <summary>
    /// Indicates whether the request execution context is currently processing a request.
    /// </summary>
    private bool active;

    /// <summary>
    /// Synchronizes access to the static request execution context identifier.
    /// </summary>
    private object Lock;

    /// <summary>
    /// Created lazily by the PerformanceMonitor property.
    /// </summary>
    private PerformanceMonitorBase performanceMonitor;
    /// <summary>
    /// Updates this context's own monitor and the processor's monitor together, so each counter
    /// update is recorded in both.
    /// </summary>
    private PerformanceCounterUpdater mCs;

    private long id;

    #endregion Member Variables 

    #region Public Events

    /// <summary>
    /// Fired whenever the request execution context changes between
    /// active and inactive.
    /// </summary>
    private EventHandler activeChanged;

    #endregion Public Events

    #region Constructors 

    /// <summary>
    /// Constructs a new RequestExecutionContext.
    /// </summary>
    ///
    public RequestExecutionContext(PerformanceMonitorBase requestProcessorPerformanceMonitor)
    {
        if(requestProcessorPerformanceMonitor == null)
        {
            throw new ArgumentNullException("requestProcessorPerformanceMonitor");
        }

        // The lock object is new for each instance, so it does not serialize constructors across
        // instances; only the Interlocked increment is atomic.
        Lock = new object();
        lock (Lock)
        {
            Interlocked.Increment(ref nextRequestExecutionContextId);
            // Wraps around to 1 instead of reaching Int64.MaxValue, so IDs stay positive.
            if(nextRequestExecutionContextId == Int64.MaxValue)
            {
                nextRequestExecutionContextId = 1;
            }
            ID = nextRequestExecutionContextId;
        }
        // Reading PerformanceMonitor here creates the per-context monitor, whose name includes the
        // ID assigned above.
        mCs = new PerformanceCounterUpdater(new[] {requestProcessorPerformanceMonitor, PerformanceMonitor});
    }

    #endregion Constructors 

    #region Public Properties

    /// <summary>
    /// Request execution context identifier.
    /// </summary>
    public long ID
    {
        get { return id; }
        private set { id = value; }
    }

    /// <summary>
    /// Returns a boolean value that indicates whether the request execution context
    /// is currently being used to process a request.
    /// </summary>
    public bool IsActive()
    {
        return active;
    }

    /// <summary>
    /// Sets a value that indicates whether the request execution context
    /// is currently being used to process a request.
    /// </summary>
    private void SetActive(bool value)
    {
        if (value != active)
        {
            active = value;
            OnActiveChanged();
        }
    }

    /// <summary>
    /// Gets the performance monitor class for this request execution context.
    /// </summary>
    public PerformanceMonitorBase PerformanceMonitor
    {
        get
        {
            if (performanceMonitor == null)
            {
                performanceMonitor = new RequestExecutionMonitor(
                    string.Format("Request Execution Context: {0}", ID),
                    "Performance monitor for a single request execution context.");
            }

            return performanceMonitor;                 
        }
    }

    IPerformanceMonitor IRequestExecutionContext.PerformanceMonitor
    {
        get
        {
            return PerformanceMonitor;
        }
    }

    #endregion Public Properties

    #region Methods 

    /// <summary>
    /// Executes the request passed using the context.
    /// </summary>
    /// <param name="request">
    /// The request to execute.
    /// </param>
    public void ExecuteRequest(IRequest request)
    {
        if(request == null)
        {
            throw new ArgumentNullException("request");
        }

        // Marked active before the work starts and cleared in requestCompleted, which runs inside
        // the request's Completed event.
        SetActive(true);
        request.Completed += requestCompleted;
        var requestPrivate = request as Request;
        if(requestPrivate != null)                    
        {
            // Only Request instances record timing counters; other IRequest implementations run
            // without a monitor.
            requestPrivate.SetExecutionMonitor(mCs);
        }
        Action doExecute = request.Execute;
        // Runs Execute on a thread-pool thread through the delegate's asynchronous invoke, so this
        // method returns without waiting. No EndInvoke is called, so exceptions thrown by Execute
        // are not surfaced here.
        doExecute.BeginInvoke(null, null);

    }

    public void AddActiveChangedHandler(EventHandler handler)
    {
        EventHandler prevHandler;
        EventHandler handlers = activeChanged;
        do
        {
            prevHandler = handlers;
            EventHandler newHandler = (EventHandler)Delegate.Combine(prevHandler, handler);
            handlers = Interlocked.CompareExchange(ref activeChanged, newHandler, prevHandler);
        }
        while(handlers != prevHandler);
    }

    public void RemoveActiveChangedHandler(EventHandler handler)
    {
        EventHandler prevHandler;
        EventHandler handlers = activeChanged;
        do
        {
            prevHandler = handlers;
            EventHandler newHandler = (EventHandler)Delegate.Remove(prevHandler, handler);
            handlers = Interlocked.CompareExchange(ref activeChanged, newHandler, prevHandler);
        }
        while(handlers != prevHandler);
    }

    private void OnActiveChanged()
    {
        // A handler removed on another thread between the null check and the call can still be
        // invoked once.
        if(activeChanged != null)
        {
            activeChanged(this, EventArgs.Empty);
        }
    }

    private void requestCompleted(
        object sender,
        AsyncCompletedEventArgs e)
    {
        // Assumes the sender is the IRequest that was subscribed in ExecuteRequest.
        var request = sender as IRequest;
        // Unsubscribes first, so a context that is reused does not collect handlers from requests
        // that have already finished.
        request.Completed -= requestCompleted;
        SetActive(false);
        mCs.IncrementCounter("Number of Requests Processed");
    }

    #endregion Methods
}
