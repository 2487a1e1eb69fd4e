using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.RequestProcessor;

/// <summary>
/// Adds thread count and one nested monitor view model per execution context, kept in step with the
/// model on each snapshot.
/// </summary>
internal sealed class RequestProcessorPerformanceMonitorViewModel :
      PerformanceMonitorViewModel
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="model">Model that this object presents a view of.</param>
    public RequestProcessorPerformanceMonitorViewModel(IRequestProcessorPerformanceMonitor model)
        : base(model)
    {
        // Runs after the base constructor, which has already started the timer, so a snapshot may
        // reconcile the list while it is being filled.
        InitializeViewModel();
    }

    #region Overrides

    /// <summary>
    /// Dispose.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnInitializeViewModel();
        }
        base.Dispose(disposing);
    }
    #endregion

    #region Properties
    public override uint SnapshotInterval
    {
        get { return base.SnapshotInterval; }
        set
        {
            if (value != base.SnapshotInterval)
            {
                // The base setter restarts this monitor's timer; the loop then passes the same
                // interval to each execution context monitor.
                base.SnapshotInterval = value;

                // Also set on the request processor threads
                foreach (var perfMon in ExecutionContextPerformanceMonitors)
                {
                    perfMon.SnapshotInterval = value;
                }
            }
        }
    }

    /// <summary>
    /// Gets the number of allocated processing threads.
    /// </summary>
    public uint NumberOfThreads
    {
        get
        {
            return RequestProcessorPerformanceMonitor.NumberOfThreads;
        }
    }

    /// <summary>
    /// Gets execution context performance monitors.
    /// </summary>
    public IObservableEnumerable<PerformanceMonitorViewModel> ExecutionContextPerformanceMonitors
    {
        get { return ExecutionContextPerformanceMonitorsOfferedInternal; }
    }
    #endregion

    #region Private Properties

    /// <summary>
    /// Gets the model as a request processor performance monitor.
    /// </summary>
    private IRequestProcessorPerformanceMonitor RequestProcessorPerformanceMonitor
    {
        get
        {
            // The constructor only accepts this interface, so the cast does not yield null for
            // models passed in through it.
            return Model as IRequestProcessorPerformanceMonitor;
        }
    }

    /// <summary>
    /// Gets the list of execution context monitor view models.
    /// </summary>
    private IObservableList<PerformanceMonitorViewModel> ExecutionContextPerformanceMonitorsOfferedInternal
    {
        get
        {
            return executionContextPerformanceMonitor ??
                (executionContextPerformanceMonitor = new ThreadSafeObservableCollection<PerformanceMonitorViewModel>());
        }
    }
    #endregion

    #region Protected
    ///<summary>
    /// Updates the performance monitor properties that require continuous updating.
    /// </summary>
    protected override void UpdatePerformanceMonitorProperties()
    {
        base.UpdatePerformanceMonitorProperties();
        OnPropertyChanged("NumberOfThreads");
        // Reconciled on every timer tick, so thread contexts that appear or vanish show up within
        // one interval.
        ReconcileExecutionContextViewModels();
    }
    #endregion

    #region Private

    /// <summary>
    /// Initializes the view model and sub-view models.
    /// </summary>
    private void InitializeViewModel()
    {
        // Initialize execution context view models.
        foreach (var executionContextPerformanceMonitor in RequestProcessorPerformanceMonitor.ExecutionContextPerformanceMonitors)
        {
            AddExecutionContextViewModel(executionContextPerformanceMonitor);
        }

    }

    /// <summary>
    /// Cleans up the view model and sub-objects.
    /// </summary>
    private void UnInitializeViewModel()
    {
    }

    /// <summary>
    /// Adds an execution context view model for the given execution context.
    /// </summary>
    /// <param name="executionContextPerformanceMonitor">Execution context to create a performance monitor view model for.</param>
    private void AddExecutionContextViewModel(IPerformanceMonitor executionContextPerformanceMonitor)
    {
        var executionContextPerformanceMonitorViewModel = new PerformanceMonitorViewModel(executionContextPerformanceMonitor);
        ExecutionContextPerformanceMonitorsOfferedInternal.Add(executionContextPerformanceMonitorViewModel);
    }

    /// <summary>
    /// Removes the execution context with the given monitor, if any.
    /// </summary>
    /// <param name="executionContextPerformanceMonitor">Monitor object for execution context to remove.</param>
    private void RemoveExecutionContextViewModel(IPerformanceMonitor executionContextPerformanceMonitor)
    {
        // Single throws if the monitor has no view model or more than one; the reconcile only
        // passes monitors already offered.
        var executionContextPerformanceMonitorViewModel = ExecutionContextPerformanceMonitorsOfferedInternal.Single(execCtxt => execCtxt.Model == executionContextPerformanceMonitor);
        // The removed view model is not disposed here, so its timer keeps running.
        ExecutionContextPerformanceMonitorsOfferedInternal.Remove(executionContextPerformanceMonitorViewModel);
    }

    /// <summary>
    /// Updates the list of exceution contexts to match the contexts offered by the request processor.
    /// </summary>
    void ReconcileExecutionContextViewModels()
    {
        // Both sets are computed by reference equality on the model objects before the list is
        // changed.
        var executionContextViewModelsToRemove = ExecutionContextPerformanceMonitors.Select(ectxvm => ectxvm.Model).Except(RequestProcessorPerformanceMonitor.ExecutionContextPerformanceMonitors);
        var executionContextsToAdd = RequestProcessorPerformanceMonitor.ExecutionContextPerformanceMonitors.Except(ExecutionContextPerformanceMonitors.Select(ectxvm => ectxvm.Model));

        // Remove execution contexts that no longer exist.
        foreach (var executionContextToRemove in executionContextViewModelsToRemove)
        {
            RemoveExecutionContextViewModel(executionContextToRemove);
        }

        // Add new execution contexts that were not previously offered.
        foreach (var executionContextToAdd in executionContextsToAdd)
        {
            AddExecutionContextViewModel(executionContextToAdd);
        }
    }
    #endregion

    #region Private Properties
    /// <summary>
    /// List execution context monitoring view models.
    /// </summary>
    private IObservableList<PerformanceMonitorViewModel> executionContextPerformanceMonitor;
    #endregion
}
