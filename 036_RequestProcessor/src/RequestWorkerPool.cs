/*
 * Keeps a resizable set of RequestExecutionContext workers and lets callers block until one is
 * idle. A manual-reset event stays signalled while at least one worker is inactive; each worker's
 * ActiveChanged event and every resize recompute it. GetIdleWorker waits on that event and returns
 * the first inactive worker. Resizing adds workers, or removes them with idle ones first, and it
 * keeps the child monitors of the shared RequestProcessorPerformanceMonitor and its
 * NumberOfThreads in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.ComponentModel;
using System.Threading;

internal sealed class RequestWorkerPool : Model
{
  #region Private Fields
  private object _lockObject;
  /// <summary>
  /// Signalled while at least one worker is inactive; GetIdleWorker waits on it.
  /// </summary>
  private ManualResetEvent _pendingRequestsManualResetEvent;
  private RequestProcessorPerformanceMonitor _requestProcessorPerformanceMonitor;
  private IList<RequestExecutionContext> _requestProcessors;
  #endregion

  #region Constructor
  public RequestWorkerPool(RequestProcessorPerformanceMonitor performanceMonitor)
  {
    if (performanceMonitor == null)
    {
      throw new ArgumentNullException("perfMon");
    }

    _lockObject = new object();
    _requestProcessorPerformanceMonitor = performanceMonitor;

    // It starts signalled, and the constructor then creates one worker.
    _pendingRequestsManualResetEvent = new ManualResetEvent(true);

    ThreadCount = 1;
  }
  #endregion

  #region IDisposable
  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      _pendingRequestsManualResetEvent.Set();
      _pendingRequestsManualResetEvent = null;

      lock (_lockObject)
      {
        if (_requestProcessors != null)
        {
          foreach (var requestProcessor in _requestProcessors)
          {
            requestProcessor.RemoveActiveChangedHandler(new EventHandler(RequestProcessor_ActiveChanged));
          }
          _requestProcessors.Clear();
          _requestProcessors = null;
        }
      }

      _requestProcessorPerformanceMonitor = null;
    }

    base.Dispose(disposing);
  }
  #endregion

  #region Properties
  private IList<RequestExecutionContext> RequestProcessors
  {
    get 
    { 
      if (_requestProcessors == null)
      {
        _requestProcessors = new List<RequestExecutionContext>();
      }

      return _requestProcessors;
    }
  }

  public uint ThreadCount
  {
    get { return (uint)RequestProcessors.Count(); }

    set { SetThreadCount(value); }
  }
  #endregion

  #region Public Methods
  public RequestExecutionContext GetIdleWorker()
  {
    // Blocks while every worker is busy. A worker can turn active between the wait and the lookup,
    // so null remains a possible result that callers must handle.
    _pendingRequestsManualResetEvent.WaitOne();

    lock (_lockObject)
    {
      return RequestProcessors.FirstOrDefault(p => !p.IsActive());
    }
  }
  #endregion

  #region Private Methods
  #region Event Handlers
  private void RequestProcessor_ActiveChanged(object sender, EventArgs e)
  {
    ResetPendingRequestsEvent();
  }
  #endregion

  private void SetThreadCount(uint newValue)
  {
    lock (_lockObject)
    {
      // Increment the number of threads
      if (newValue > RequestProcessors.Count)
      {
        // For example, 2 workers and a new value of 5 add 3 workers; a new value of 1 removes 1.
        int threadsToAdd = (int)(newValue - RequestProcessors.Count);
        CreateRequestProcessorThreads((uint)threadsToAdd);
      }
      // Decrement the number of threads
      else if (newValue < RequestProcessors.Count)
      {
        int threadsToRemove = (int)(RequestProcessors.Count - newValue);
        RemoveRequestProcessorThreads((uint)threadsToRemove);
      }
    }

    // Recomputed after every resize, because new workers are idle and removed ones may have been
    // the only idle ones.
    ResetPendingRequestsEvent();

    _requestProcessorPerformanceMonitor.NumberOfThreads = (uint)RequestProcessors.Count;
  }

  private void CreateRequestProcessorThreads(uint numberOfThreads)
  {
    for (int i = 0; i < numberOfThreads; i++)
    {
      RequestExecutionContext requestProcessor = new RequestExecutionContext(_requestProcessorPerformanceMonitor);
      requestProcessor.AddActiveChangedHandler(new EventHandler(RequestProcessor_ActiveChanged));
      RequestProcessors.Add(requestProcessor);

      // Add this request processor to the monitor
      _requestProcessorPerformanceMonitor.AddPerformanceMonitor(requestProcessor.PerformanceMonitor);
    }
  }

  private void RemoveRequestProcessorThreads(uint numberOfThreads)
  {
    IList<RequestExecutionContext> requestProcessorsToRemove = new List<RequestExecutionContext>();

    // First, take the ones that are not processing
    foreach (var requestProcessor in RequestProcessors.Where(p => !p.IsActive()))
    {
      if (requestProcessorsToRemove.Count == numberOfThreads)
      {
        break;
      }

      requestProcessorsToRemove.Add(requestProcessor);
    }

    // If there are not enough threads that have been deemed removable, then add
    // from the processing request processor collection
    if (requestProcessorsToRemove.Count < numberOfThreads)
    {
      // Don't bother sorting; it doesn't matter which ones.
      foreach (var requestProcessor in RequestProcessors.Except(requestProcessorsToRemove))
      {
        if (requestProcessorsToRemove.Count == numberOfThreads)
        {
          break;
        }

        requestProcessorsToRemove.Add(requestProcessor);
      }
    }

    foreach (var requestProcessor in requestProcessorsToRemove)
    {
      // Detaching the handler stops a removed worker from changing this pool's event later.
      requestProcessor.RemoveActiveChangedHandler(new EventHandler(RequestProcessor_ActiveChanged));
      RequestProcessors.Remove(requestProcessor);
      _requestProcessorPerformanceMonitor.RemovePerformanceMonitor(requestProcessor.PerformanceMonitor);
    }
  }

  private void ResetPendingRequestsEvent()
  {
    bool wait = false;

    lock (_lockObject)
    {
      // The event is set when any worker is inactive and reset when all are active, for example
      // reset with 3 of 3 busy.
      wait = RequestProcessors.Where(p => !p.IsActive()).Count() > 0;
    }

    if (wait)
    {
      _pendingRequestsManualResetEvent.Set();
    }
    else
    {
      _pendingRequestsManualResetEvent.Reset();
    }
  }
  #endregion
}
