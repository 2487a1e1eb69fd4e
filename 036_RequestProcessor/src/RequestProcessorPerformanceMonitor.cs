/*
 * Top-level monitor for a request processor. It holds six counters of its own plus a list of child
 * monitors, one per execution context, which RequestWorkerPool adds and removes as workers are
 * created and dropped. Reset zeros its own counters and then resets each child. NumberOfThreads
 * records the pool size and is written by the pool.
 */
using System.Collections.Generic;
using Meltavex.Pacs.RequestProcessor;

internal sealed class RequestProcessorPerformanceMonitor : PerformanceMonitorBase, IRequestProcessorPerformanceMonitor
{
  #region Private Fields
  private IList<IPerformanceMonitor> _performanceMonitors;
  private uint _numberOfThreads;
  #endregion

  #region Constructor
  public RequestProcessorPerformanceMonitor(string name, string description) :
    base(name, description)
  {
  }
  #endregion

  #region Properties
  public uint NumberOfThreads
  {
    get { return _numberOfThreads; }

    // Set by RequestWorkerPool.SetThreadCount after every resize; nothing here changes it
    // otherwise.
    internal set { _numberOfThreads = value; }
  }

  public IEnumerable<IPerformanceMonitor> ExecutionContextPerformanceMonitors
  {
    get { return PerformanceMonitorCollection; }
  }
  #endregion

  #region Private
  private IList<IPerformanceMonitor> PerformanceMonitorCollection
  {
    get
    {
      if (_performanceMonitors == null)
      {
        _performanceMonitors = new List<IPerformanceMonitor>();
      }

      return _performanceMonitors;
    }
  }

  #endregion

  #region Public Methods
  public void AddPerformanceMonitor(PerformanceMonitorBase value)
  {
    PerformanceMonitorCollection.Add(value);
  }

  public void RemovePerformanceMonitor(PerformanceMonitorBase value)
  {
    PerformanceMonitorCollection.Remove(value);
  }
  #endregion

  #region Overrides
  public override void Reset()
  {
    base.Reset();

    // Cascades the reset to each execution-context monitor after this monitor's own stopwatch and
    // counters.
    foreach (IPerformanceMonitor monitor in ExecutionContextPerformanceMonitors)
    {
      monitor.Reset();
    }
  }

  protected override void InitializeInstance()
  {
    var pendingRequestsCounter = new PerformanceMonitorCounter("Pending Requests", "Information regarding pending requests.");
    var requestWaitTimeCounter = new PerformanceMonitorCounter("Request Wait Time", "Total time (in milliseconds) a single request had to wait before processing.");
    var numberOfRequestsCounterCounter = new PerformanceMonitorCounter("Number of Requests Processed", "Total number of requests processed.");
    var requestTimeCounter = new PerformanceMonitorCounter("Request Processing Time", "Total time to process a single request.");
    var executionTimeCounter = new PerformanceMonitorCounter("Execution Processing Time", "Total time to execute the work of a single request.");
    var completedTimeCounter = new PerformanceMonitorCounter("Completed Processing Time", "Total time to process a single request's Completed event.");

    // The order of the AddPerformanceMonitorCounter calls, not the order of the declarations, is
    // the order in which PerformanceCounters enumerates the counters.
    AddPerformanceMonitorCounter(numberOfRequestsCounterCounter);
    AddPerformanceMonitorCounter(pendingRequestsCounter);
    AddPerformanceMonitorCounter(requestWaitTimeCounter);
    AddPerformanceMonitorCounter(requestTimeCounter);
    AddPerformanceMonitorCounter(executionTimeCounter);
    AddPerformanceMonitorCounter(completedTimeCounter);
  }
  #endregion
}
