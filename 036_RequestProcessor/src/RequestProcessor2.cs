/*
 * Queues submitted requests and hands them to idle workers of a RequestWorkerPool on a background
 * loop. SubmitRequest enqueues under a lock on the pool and starts ProcessPendingRequests
 * asynchronously only if no loop is running. That loop waits for an idle worker, picks a request
 * (the first pending one, or the scheduler's choice) and starts it, and it ends once nothing is
 * pending. The queue, pool and performance monitor are created lazily and share one monitor
 * instance. Completed fires when an active request is removed and no pending or completed requests
 * remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.RequestProcessor;
using System.ComponentModel;
using System.Collections.Specialized;

internal sealed class RequestProcessor2 : Model, IRequestProcessor
{
  #region Private Delegates
  private delegate void ProcessPendingRequestsDelegate();
  #endregion

  #region Private Fields
  private RequestQueue _requests;
  private RequestWorkerPool _requestProcessors;
  private RequestProcessorPerformanceMonitor _requestProcessorPerformanceMonitor;
  /// <summary>
  /// True while a ProcessPendingRequests loop is running; it is read and written only inside lock
  /// (RequestProcessors), so SubmitRequest starts a new loop only after the last one has cleared
  /// it.
  /// </summary>
  private bool _processingPendingRequests;
  /// <summary>
  /// Guards lazy creation of the queue, pool and monitor; queue state itself is guarded by locking
  /// on the pool object.
  /// </summary>
  private object _lockObject;
  private string _name;
  private string _description;
  private IRequestScheduler _scheduler;
  private ThreadPriority _servicePriority;
  #endregion

  #region Constructor
  public RequestProcessor2(string name, string description)
  {
    // A blank or whitespace name falls back to the type's full name, which is "RequestProcessor2"
    // since the class has no namespace.
    if (String.IsNullOrWhiteSpace(name))
    {
      Name = GetType().FullName;
    }
    else
    {
      Name = name;
    }

    Description = description;
    _lockObject = new object();
  }
  #endregion

  #region IDisposable
  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      // Pending requests are cancelled first, while the queue and its handlers still exist.
      Purge();

      if (_requests != null)
      {
        // Fresh delegate instances still detach the handlers, since delegates compare equal by
        // target and method.
        _requests.RemoveCollectionChangedHandler(new NotifyCollectionChangedEventHandler(Requests_CollectionChanged));
        _requests.RemoveActiveCollectionChangedHandler(new NotifyCollectionChangedEventHandler(ActiveRequests_CollectionChanged));
        _requests.Dispose();
        _requests = null;
      }

      if (_requestProcessors != null)
      {
        _requestProcessors.Dispose();
        _requestProcessors = null;
      }

      _requestProcessorPerformanceMonitor = null;
      _lockObject = null;
    }

    base.Dispose(disposing);
  }
  #endregion

  #region IRequestProcessor Members
  #region Properties
  public string Name
  {
    get { return _name; }

    private set { _name = value; }
  }

  public string Description
  {
    get { return _description; }

    private set { _description = value; }
  }

  /// <summary>
  /// Maps directly to the worker count of the pool; setting it grows or shrinks the pool.
  /// </summary>
  public uint MaximumConcurrentRequests
  {
    get { return RequestProcessors.ThreadCount; }

    set { RequestProcessors.ThreadCount = value; }
  }

  public IRequestProcessorPerformanceMonitor PerformanceMonitor
  {
    get { return RequestProcessorPerformanceMonitor; }
  }

  public IRequestScheduler RequestScheduler
  {
    get { return _scheduler; }
    set { _scheduler = value; }
  }

  /// <summary>
  /// Applied to the loop thread when ProcessPendingRequests starts, so a change reaches the next
  /// loop, not the one already running.
  /// </summary>
  public ThreadPriority ServicePriority
  {
    get { return _servicePriority; }
    set { _servicePriority = value; }
  }
  #endregion

  #region Public Methods
  public void SubmitRequest(IRequest request)
  {
    if (request == null)
    {
      throw new ArgumentNullException("request");
    }

    Trace("SubmitRequest", String.Format("Submitting Request: {0}.", request.ToString()));

    lock (RequestProcessors)
    {
      Requests.Enqueue(request);

      if (!_processingPendingRequests)
      {
        Trace("SubmitRequest", "Starting ProcessPendingRequests");
        _processingPendingRequests = true;
        ProcessPendingRequestsDelegate del = new ProcessPendingRequestsDelegate(ProcessPendingRequests);
        // BeginInvoke runs the loop on a thread-pool thread, so SubmitRequest returns without
        // waiting for any request to start.
        del.BeginInvoke(null, null);
      }
    }
  }

  public void Purge()
  {
    IEnumerable<IRequest> canceledRequests = null;

    lock (RequestProcessors)
    {
      // Cancel the requests that have not yet been processed
      canceledRequests = Requests.PendingRequests.ToList();
      Requests.Clear2();
    }

    // Cancel is called after the lock is released, so no cancellation code runs while the queue is
    // locked.
    foreach (var request in canceledRequests)
    {
      request.Cancel();
    }
    canceledRequests = null;

    // The current processing requests will not be cancelled
  }
  #endregion

  #region Events
  private ProgressChangedEventHandler _progressChangedEvent;
  public event ProgressChangedEventHandler ProgressChanged 
  { 
    add
    {
      // Lock-free subscribe: build the combined delegate and swap it in only if the field still
      // holds the value read; if another thread changed it in between, retry with the new value.
      ProgressChangedEventHandler handler = _progressChangedEvent;
      ProgressChangedEventHandler originalHandler = null;
      do
      {
        originalHandler = handler;
        var  newValue = (ProgressChangedEventHandler)Delegate.Combine(originalHandler, value);
        handler = System.Threading.Interlocked.CompareExchange(ref _progressChangedEvent, newValue, originalHandler);
      }
      while (handler != originalHandler);
    }
    remove
    {
      // Same compare-and-swap retry as add, using Delegate.Remove.
      ProgressChangedEventHandler handler = _progressChangedEvent;
      ProgressChangedEventHandler originalHandler = null;
      do
      {
        originalHandler = handler;
        var newValue = (ProgressChangedEventHandler)Delegate.Remove(originalHandler, value);
        handler = System.Threading.Interlocked.CompareExchange(ref _progressChangedEvent, newValue, originalHandler);
      }
      while (handler != originalHandler);
    }
  }
  private void OnProgressChanged(ProgressChangedEventArgs e)
  {
    DispatchEvent(_progressChangedEvent, e);
  }

  public event EventHandler Completed;
  private void OnCompleted()
  {
    DispatchEvent(Completed, EventArgs.Empty);
  }
  #endregion
  #endregion

  #region Private Members
  #region Event Handlers
  private void Requests_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
  {
  }

  private void ActiveRequests_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
  {
    // Only notifications that remove items from the active set can mean the work is done;
    // additions carry no OldItems.
    if (e.OldItems == null)
    {
      return;
    }

    bool isCompleted = false;
    lock (RequestProcessors)
    {
      // Both the pending and completed collections must be empty for Completed to fire.
      isCompleted = (Requests.PendingRequests.Count() == 0) && (Requests.CompletedRequests.Count() == 0);
    }

    if (isCompleted)
    {
      OnCompleted();
    }
  }
  #endregion

  #region Private Properties
  private RequestQueue Requests
  {
    get
    {
      lock (_lockObject)
      {
        if (_requests == null)
        {
          // The queue and pool are handed the same monitor instance, so both record into one set
          // of counters.
          _requests = new RequestQueue(RequestProcessorPerformanceMonitor);
          _requests.AddCollectionChangedHandler(new NotifyCollectionChangedEventHandler(Requests_CollectionChanged));
          _requests.AddActiveCollectionChangedHandler(new NotifyCollectionChangedEventHandler(ActiveRequests_CollectionChanged));
        }
      }

      return _requests;
    }
  }

  private RequestWorkerPool RequestProcessors
  {
    get
    {
      lock (_lockObject)
      {
        if (_requestProcessors == null)
        {
          _requestProcessors = new RequestWorkerPool(RequestProcessorPerformanceMonitor);
        }
      }

      return _requestProcessors;
    }
  }

  private RequestProcessorPerformanceMonitor RequestProcessorPerformanceMonitor
  {
    get
    {
      lock (_lockObject)
      {
        if (_requestProcessorPerformanceMonitor == null)
        {
          _requestProcessorPerformanceMonitor = new RequestProcessorPerformanceMonitor(Name, Description);
        }
      }

      return _requestProcessorPerformanceMonitor;
    }
  }
  #endregion

  #region Private Methods
  /// <summary>
  /// Asks for a verbose log entry naming this processor and the calling method.
  /// </summary>
  private void Trace(string method, string message)
  {
    OnLogRequest(new LogRequestEventArgs(String.Format("{0}.{1}: {2}", Name, method, message), LogLevel.Verbose, null));
  }

  private void ProcessPendingRequests()
  {
    // The loop starts asynchronously and may run after Dispose has begun, in which case it does
    // nothing.
    if (IsDisposed || IsDisposing)
    {
      return;
    }

    // The thread comes from the pool, so its name and priority stay set after this call returns;
    // a thread's name can be set only once, so a pool thread named by an earlier loop keeps it.
    if (String.IsNullOrEmpty(Thread.CurrentThread.Name))
      Thread.CurrentThread.Name = Name;
    Thread.CurrentThread.Priority = ServicePriority;
    bool isCompleted = false;

    while (!isCompleted)
    {
      try
      {
        // The pending check and the clearing of the flag share the lock with SubmitRequest's
        // enqueue, so a request is either seen here or triggers a new loop.
        lock (RequestProcessors)
        {
          if (Requests.PendingRequests.Count() == 0)
          {
            _processingPendingRequests = false;
            isCompleted = true;
          }
        }

        if (!isCompleted)
        {
          // GetIdleWorker blocks until some worker is idle and can still return null; the loop
          // then simply checks again.
          RequestExecutionContext requestProcessor = RequestProcessors.GetIdleWorker();
          if (requestProcessor != null)
          {
            // A null request, such as one the scheduler declines to choose, starts nothing, and
            // the loop repeats.
            var request = GetFirstRequest(requestProcessor);
            if (request != null)
            {
              Requests.StartRequest(request, requestProcessor);
            }
          }
        }
      }
      catch (Exception ex)
      {
        // The failing loop logs the error, starts a replacement on another pool thread and exits,
        // leaving _processingPendingRequests true so SubmitRequest does not start a second loop.
        OnLogRequest(new LogRequestEventArgs("Error occurred while processing pending requests.", LogLevel.Error, ex, null));
        ProcessPendingRequestsDelegate del = new ProcessPendingRequestsDelegate(ProcessPendingRequests);
        del.BeginInvoke(null, null);
        isCompleted = true;
      }
    }
  }

  private IRequest GetFirstRequest(RequestExecutionContext requestProcessor)
  {
    IRequest request = null;
    IEnumerable<IRequest> requestsSnapshot = null;
    lock (RequestProcessors)
    {
      // The snapshot lets the scheduler choose without holding the lock.
      requestsSnapshot = Requests.PendingRequests.ToList();
    }

    if (requestsSnapshot.Count() > 0)
    {
      // If the scheduler is not set, just take the first one in the queue.
      if (RequestScheduler == null)
      {
        request = requestsSnapshot.ElementAt(0);
      }
      else
      {
        // The scheduler receives the chosen worker, so its pick can depend on which worker will
        // run the request.
        request = RequestScheduler.GetNextRequest(requestsSnapshot, requestProcessor);
      }
    }

    return request;
  }
  #endregion
  #endregion
}
