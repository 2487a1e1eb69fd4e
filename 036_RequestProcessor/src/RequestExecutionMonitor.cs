/// <summary>
/// Monitor for one execution context. InitializeInstance, run from the base constructor, registers
/// four counters: requests processed, request time, execution time and completed-event time. Their
/// names match four of the six counters of RequestProcessorPerformanceMonitor, so one name passed
/// to PerformanceCounterUpdater reaches the matching counter in every monitor of its list.
/// </summary>
internal sealed class RequestExecutionMonitor : PerformanceMonitorBase
{
  #region Constructor
  public RequestExecutionMonitor(string name, string description)
    : base(name, description)
  {
  }
  #endregion

  #region Overrides
  protected override void InitializeInstance()
  {
    var numberOfRequestsCounter = new PerformanceMonitorCounter("Number of Requests Processed", "Total number of requests processed.");
    var requestTimeCounter = new PerformanceMonitorCounter("Request Processing Time", "Total time to process a single request.");
    var executionTimeCounter = new PerformanceMonitorCounter("Execution Processing Time", "Total time to execute the work of a single request.");
    var completedTimeCounter = new PerformanceMonitorCounter("Completed Processing Time", "Total time to process a single request's Completed event.");

    AddPerformanceMonitorCounter(numberOfRequestsCounter);
    AddPerformanceMonitorCounter(requestTimeCounter);
    AddPerformanceMonitorCounter(executionTimeCounter);
    AddPerformanceMonitorCounter(completedTimeCounter);
  }
  #endregion
}
