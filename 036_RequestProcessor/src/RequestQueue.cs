using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.RequestProcessor;

/// <summary>
/// Holds the pending and executing requests of a request processor.
/// </summary>
internal sealed class RequestQueue : Model
{
    #region Member Variables 

    private object Lock;
    private ManualResetEvent completedRequestsEvent;
    private RequestProcessorPerformanceMonitor counters;
    private IList<IRequest> pendingRequests;
    private IList<IRequest> completedRequests;

    // Used to count how long a pending request has been hanging around waiting
    // for a request execution thread.
    private IDictionary<IRequest, Stopwatch> pendingRequestTimes;

    private NotifyCollectionChangedEventHandler pendingRequestsChanged;
    private NotifyCollectionChangedEventHandler completedRequestsChanged;
    #endregion Member Variables 

    #region Constructors 

    /// <summary>
    /// Constructs a new RequestQueue.
    /// </summary>
    ///
    public RequestQueue(RequestProcessorPerformanceMonitor performanceMonitor)
    {
        if(performanceMonitor == null)
        {
            throw new ArgumentNullException("performanceMonitor");
        }
        counters = performanceMonitor;
        Lock = new object();
        // Starts signalled because nothing is executing yet; it is reset whenever a request is
        // handed to an execution context.
        completedRequestsEvent = new ManualResetEvent(true);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Cancel all the pending requets
            Clear2();
            // Pending requests are dropped, but executing ones are waited on for no more than two
            // seconds; after that the fields are cleared even if requests are still running.
            completedRequestsEvent.WaitOne(2000);
            completedRequestsEvent.Dispose();
            completedRequestsEvent = null;
            counters = null;
            pendingRequests = null;
            completedRequests = null;
            pendingRequestTimes = null;
        }
        base.Dispose(disposing);
    }

    #endregion Constructors 

    #region Public Properties

    #region Pending Requests

    /// <summary>
    /// The queue of pending requests for execution and their 
    /// associated callback.
    /// </summary>
    public IEnumerable<IRequest> PendingRequests
    {
        get
        {
            lock (Lock)
            {
                // Returns the live list itself, so callers enumerate it outside the lock.
                return Pr;
            }
        }
    }

    /// <summary>
    /// Returns the list of requests handed to an execution context that have not yet completed.
    /// </summary>
    public IEnumerable<IRequest> CompletedRequests
    {
        // Despite the name, this list holds requests that were started and have not completed yet.
        get
        {
            lock (Lock)
            {
                return Cr;
            }
        }
    }

    #endregion Pending Requests

    #endregion Public Properties

    #region Methods 

    #region List Operations

    /// <summary>
    /// Gets the pending request.  Pending requests are requests that are queued and waiting 
    /// for a request processor thread.
    /// </summary>
    private IList<IRequest> Pr
    {
        get
        {
            if (pendingRequests == null)
            {
                pendingRequests = new List<IRequest>();
            }
            return pendingRequests; 
        }
    }

    /// <summary>
    /// Gets the requests handed to an execution context.
    /// </summary>
    private IList<IRequest> Cr
    {
        get
        {
            if (completedRequests == null)
            {
                completedRequests = new List<IRequest>();
            }
            return completedRequests;
        }
    }

    /// <summary>
    /// Returns a stopwatch associated with how long a pending request has waited 
    /// without actually being picked up by a request processor thread.
    /// </summary>
    /// <remarks>
    /// Note that cancels/removals will not be counted against the request processor
    /// because we cannot assume that the cancel is the result of the queue's delay
    /// in picking up the request.  Other events such as close down of the application, 
    /// environment, or an explicit cancel could generate an unreliable time in the 
    /// queue.
    /// </remarks>
    private IDictionary<IRequest, Stopwatch> Prts
    {
        get
        {
            if (pendingRequestTimes == null)
            {
                pendingRequestTimes = new Dictionary<IRequest, Stopwatch>();
            }
            return pendingRequestTimes;
        }
    }

    /// <summary>
    /// Adds a new request to the list of pending requests.  The added request
    /// uses the built-in handler method to track the request completed event.
    /// </summary>
    /// <param name="request">
    /// The request to be added.
    /// </param>
    public void Enqueue(IRequest request)
    {
        var newPendingRequestTimeWatch = new Stopwatch();
        // The wait timer starts before the lock is taken, so time spent waiting for the lock
        // counts as wait time.
        newPendingRequestTimeWatch.Start();
        lock (Lock)
        {
            // Subscribes before the request is listed, so a completion that arrives right after
            // enqueueing is still handled.
            AttachRequest(request);
            Pr.Add(request);
            // Adding the same request twice throws from the dictionary, after it has already been
            // added to the pending list.
            Prts.Add(request, newPendingRequestTimeWatch);
        }
        OnPendingRequestCollectionChanged(NotifyCollectionChangedAction.Add, request);
    }

    /// <summary>
    /// Removes all pending requests.  Their wait timers are stopped and they
    /// are detached from the queue.  Executing requests are not affected.
    /// </summary>
    public void Clear2()
    {
        IEnumerable<Stopwatch> timers = null;
        IEnumerable<IRequest> clearedPendingRequests = null;

        lock (Lock)
        {
            // Snapshots are taken under the lock so that the timers can be stopped and the
            // requests detached without holding it.
            timers = Prts.Values.ToList();
            clearedPendingRequests = Pr.ToList();
            Prts.Clear();
            Pr.Clear();
        }

        foreach (Stopwatch timer in timers)
        {
            timer.Stop();
        }

        foreach (IRequest request in clearedPendingRequests)
        {
            // Cleared requests are not cancelled; they are only unsubscribed, so their own
            // completion no longer reaches this queue.
            DetachRequest(request);
        }

        OnPendingRequestCollectionChanged(NotifyCollectionChangedAction.Reset, (IEnumerable<IRequest>)null);
    }

    /// <summary>
    /// Moves a request from the pending request list to the executing request
    /// list and hands it to the execution context.  This is used when a request
    /// processor thread actually picks up the request.
    /// </summary>
    /// <param name="request">
    /// The request to be started.
    /// </param>
    /// <param name="requestExecutionContext">
    /// The execution context that executes the request.
    /// </param>
    public void StartRequest(IRequest request, RequestExecutionContext requestExecutionContext)
    {
        bool removedFromPendingRequests = false;
        Stopwatch execTimer;
        lock (Lock)
        {
            removedFromPendingRequests = Pr.Remove(request);
            Cr.Add(request);
        }
        // Reset outside the lock. A completion that runs between the lock above and this line can
        // set the event, and the reset then overrides it.
        completedRequestsEvent.Reset();
        if (removedFromPendingRequests)
        {
            OnPendingRequestCollectionChanged(NotifyCollectionChangedAction.Remove, request);
        }
        OnCompletedRequestCollectionChanged(NotifyCollectionChangedAction.Add, request);

        // Wait Time
        execTimer = null;
        lock (Lock)
        {
            // Throws if the request has no wait timer, for example when it was not enqueued here
            // or was cleared by Clear2.
            execTimer = Prts[request];
            execTimer.Stop();
            Prts.Remove(request);
        }
        // Update wait time
        PerformanceCounterExtensions.FindCounter(counters, "Request Wait Time").RecordValue((UInt64)execTimer.ElapsedMilliseconds);

        // Execute the request after we have finished our own book-keeping
        requestExecutionContext.ExecuteRequest(request);
    }

    /// <summary>
    /// Adds a handler waiting for changes to the pending request lists.
    /// </summary>
    /// <param name="handler">
    /// The <see cref="NotifyCollectionChangedEventHandler"/> waiting for changes
    /// to the pending requests.
    /// </param>
    public void AddCollectionChangedHandler(
        NotifyCollectionChangedEventHandler handler)
    {
        NotifyCollectionChangedEventHandler prevHandler;
        NotifyCollectionChangedEventHandler handlers = pendingRequestsChanged;
        do
        {
            prevHandler = handlers;
            NotifyCollectionChangedEventHandler newHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(prevHandler, handler);
            // Lock-free subscription: retries until the combined delegate is swapped in over an
            // unchanged field.
            handlers = Interlocked.CompareExchange(ref pendingRequestsChanged, newHandler, prevHandler);
        }
        while (handlers != prevHandler);
    }

    /// <summary>
    /// Removes a handler waiting for changes to the pending request lists.
    /// </summary>
    /// <param name="handler">
    /// The <see cref="NotifyCollectionChangedEventHandler"/> waiting for changes
    /// to the pending requests.
    /// </param>
    public void RemoveCollectionChangedHandler(
        NotifyCollectionChangedEventHandler handler)
    {
        NotifyCollectionChangedEventHandler prevHandler;
        NotifyCollectionChangedEventHandler handlers = pendingRequestsChanged;
        do
        {
            prevHandler = handlers;
            NotifyCollectionChangedEventHandler newHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(prevHandler, handler);
            handlers = Interlocked.CompareExchange(ref pendingRequestsChanged, newHandler, prevHandler);
        }
        while (handlers != prevHandler);
    }

    /// <summary>
    /// Adds a handler waiting for changes to the executing request lists.
    /// </summary>
    /// <param name="handler">
    /// The <see cref="NotifyCollectionChangedEventHandler"/> waiting for changes
    /// to the executing requests.
    /// </param>
    public void AddActiveCollectionChangedHandler(
        NotifyCollectionChangedEventHandler handler)
    {
        NotifyCollectionChangedEventHandler prevHandler;
        NotifyCollectionChangedEventHandler handlers = completedRequestsChanged;
        do
        {
            prevHandler = handlers;
            NotifyCollectionChangedEventHandler newHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(prevHandler, handler);
            handlers = Interlocked.CompareExchange(ref completedRequestsChanged, newHandler, prevHandler);
        }
        while (handlers != prevHandler);
    }

    /// <summary>
    /// Removes a handler waiting for changes to the executing request lists.
    /// </summary>
    /// <param name="handler">
    /// The <see cref="NotifyCollectionChangedEventHandler"/> waiting for changes
    /// to the executing requests.
    /// </param>
    public void RemoveActiveCollectionChangedHandler(
        NotifyCollectionChangedEventHandler handler)
    {
        NotifyCollectionChangedEventHandler prevHandler;
        NotifyCollectionChangedEventHandler handlers = completedRequestsChanged;
        do
        {
            prevHandler = handlers;
            NotifyCollectionChangedEventHandler newHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(prevHandler, handler);
            handlers = Interlocked.CompareExchange(ref completedRequestsChanged, newHandler, prevHandler);
        }
        while (handlers != prevHandler);
    }
    #endregion List Operations

    #region Notifications 

    /// <summary>
    /// Called when an request completes.  This method locates the request
    /// and removes it from the pending and executing lists as appropriate.
    /// </summary>
    /// <param name="sender">
    /// The <see cref="IRequest"/> that raised the event.
    /// </param>
    /// <param name="e">
    /// <see cref="AsyncCompletedEventArgs"/> associated with the 
    /// <see cref="IRequest.Completed"/> event.
    /// </param>
    private void requestCompleted(object sender, AsyncCompletedEventArgs e)
    {
        var pendingRequest = sender as IRequest;

        bool pendingRequestRemoved = false;
        bool completedRequestRemoved = false;

        lock (Lock)
        {
            // A request that was cancelled while still pending completes without ever being
            // started, so it is removed from both lists.
            pendingRequestRemoved = Pr.Remove(pendingRequest);
            completedRequestRemoved = Cr.Remove(pendingRequest);
            // The event is signalled only when nothing is executing, and this is what releases the
            // wait in Dispose.
            if (Cr.Count == 0)
            {
                completedRequestsEvent.Set();
            }
        }
        DetachRequest(pendingRequest);

        if (pendingRequestRemoved)
        {
            OnPendingRequestCollectionChanged(NotifyCollectionChangedAction.Remove, pendingRequest);
        }

        if (completedRequestRemoved)
        {
            OnCompletedRequestCollectionChanged(NotifyCollectionChangedAction.Remove, pendingRequest);
        }
    }

    #endregion Notifications

    #region Pending Requests

    /// <summary>
    /// Subscribes to the completion of the request.
    /// </summary>
    /// <param name="request">The request to track.</param>
    private void AttachRequest(IRequest request)
    {
        request.Completed += requestCompleted;
    }

    /// <summary>
    /// Disconnects the completed request from the system by removing it from all lists
    /// and collections.
    /// </summary>
    /// <param name="request">
    /// The request callback to be disconnected from the system.
    /// </param>
    private void DetachRequest(IRequest request)
    {
        request.Completed -= requestCompleted;
        lock (Lock)
        {
            // A started request has already lost its wait timer in StartRequest, so the check is
            // needed before removing.
            if (Prts.ContainsKey(request))
            {
                Prts.Remove(request);
            }
        }
    }

    #endregion Pending Requests

    #region Events

    /// <summary>
    /// Backing event to notify when changes occur in the request queue.
    /// </summary>
    private void OnPendingRequestCollectionChanged(NotifyCollectionChangedAction action, IRequest request)
    {
        OnPendingRequestCollectionChanged(action, new[] { request });
    }

    /// <summary>
    /// Backing event to notify when changes occur in the request queue.
    /// </summary>
    private void OnPendingRequestCollectionChanged(
        NotifyCollectionChangedAction action,
        IEnumerable<IRequest> requests)
    {
        // Reads the pending count without the lock, so under concurrent changes the counter can be
        // briefly out of date.
        PerformanceCounterExtensions.FindCounter(counters, "Pending Requests").RecordValue((UInt64)Pr.Count);
        var args = 
            new NotifyCollectionChangedEventArgs(action, requests);
        DispatchEvent(pendingRequestsChanged, args);
    }

    /// <summary>
    /// Backing event to notify when changes occur in the executing requests.
    /// </summary>
    private void OnCompletedRequestCollectionChanged(NotifyCollectionChangedAction action, IRequest request)
    {
        OnCompletedRequestCollectionChanged(action, new[] { request });
    }

    /// <summary>
    /// Backing event to notify when changes occur in the executing requests.
    /// </summary>
    private void OnCompletedRequestCollectionChanged(
        NotifyCollectionChangedAction action,
        IEnumerable<IRequest> requests)
    {
        var args =
            new NotifyCollectionChangedEventArgs(action, requests);
        DispatchEvent(completedRequestsChanged, args);
    }
    #endregion Events

    #endregion Methods
}
