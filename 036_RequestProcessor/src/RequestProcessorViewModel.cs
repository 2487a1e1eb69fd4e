using System.ComponentModel;
using System.Threading;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.Pacs.RequestProcessor.Resources;

/// <summary>
/// Exposes one request processor's settings; setters write straight through to the model.
/// </summary>
internal sealed class RequestProcessorViewModel :
     ViewModel<IRequestProcessor>
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="model">Model that this object presents a view of.</param>
    public RequestProcessorViewModel(IRequestProcessor model)
        : base(model)
    {
        InitializeViewModel();
    }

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

    /// <summary>
    /// Gets the description of this request processor.
    /// </summary>
    public string Description
    {
        get { return Model.Description; }
    }

    /// <summary>
    /// Gets or sets the maximum concurrent requests allowed by this request processor.
    /// </summary>
    public uint MaximumConcurrentRequests
    {
        get { return Model.MaximumConcurrentRequests; }
        set
        {
            // Skips the model write and notification when the value is unchanged.
            if (value != Model.MaximumConcurrentRequests)
            {
                Model.MaximumConcurrentRequests = value;
                OnPropertyChanged("MaximumConcurrentRequests");
            }
        }
    }

    /// <summary>
    /// Gets or sets the service thread priority.
    /// </summary>
    public ThreadPriority ServicePriority
    {
        get { return Model.ServicePriority; }
        set
        {
            if (value != Model.ServicePriority)
            {
                Model.ServicePriority = value;
                OnPropertyChanged("ServicePriority");
            }
        }
    }

    ///<summary>
    /// Gets the name of the active scheduler.
    /// </summary>
    public string SchedulerName
    {
        get
        {
            // Shown when the processor has no scheduler; otherwise the scheduler's runtime type
            // name is shown.
            string requestSchedulerActiveType = "<None>";

            if (Model.RequestScheduler != null)
            {
                requestSchedulerActiveType = Model.RequestScheduler.GetType().Name;
            }

            return requestSchedulerActiveType;
        }
    }

    public RequestProcessorPerformanceMonitorViewModel RequestProcessorPerformanceMonitorViewModel
    {
        get
        {
            // Created on first access, so the monitor's timer only starts when the performance
            // view is first bound.
            if (requestProcessorPerformanceMonitorViewModel == null)
            {
                requestProcessorPerformanceMonitorViewModel = new RequestProcessorPerformanceMonitorViewModel(Model.PerformanceMonitor);
            }
            return requestProcessorPerformanceMonitorViewModel;
        }
    }

    /// <summary>
    /// Gets the command view model for the purge command.
    /// </summary>
    public CommandViewModel PurgeCommandViewModel
    {
        get
        {
            return purgeRequestsCommandViewModel ?? (purgeRequestsCommandViewModel =
                new CommandViewModel(new DelegateCommand(Purge))
                {
                    Name = Strings.PurgeCommandName,
                    Description =
                        Strings.PurgeCommandDescription
                });
        }
    }

    private void InitializeViewModel()
    {
        // Initialize this viewmodel.
        Name = Model.Name;
    }

    private void UnInitializeViewModel()
    {
    }

    private void Purge(object obj)
    {
        // Acts directly on the live processor, discarding its pending requests.
        Model.Purge();
    }


    private RequestProcessorPerformanceMonitorViewModel requestProcessorPerformanceMonitorViewModel;
    private CommandViewModel purgeRequestsCommandViewModel;
}
