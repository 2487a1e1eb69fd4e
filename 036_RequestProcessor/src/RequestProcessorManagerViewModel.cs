using Meltavex.Common;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.Pacs.RequestProcessor.Resources;

/// <summary>
/// Builds one view model per request processor once at construction; processors added to the
/// manager later are not picked up.
/// </summary>
internal sealed class RequestProcessorManagerViewModel :
        ViewModel<RequestProcessorManager>
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="model">Model that this object presents a view of.</param>
    public RequestProcessorManagerViewModel(RequestProcessorManager model)
        : base(model)
    {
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

    /// <summary>
    /// Gets the list of performance request processor view models.
    /// </summary>
    public IObservableEnumerable<RequestProcessorViewModel> RequestProcessors
    {
        get { return RequestProcessorsOfferedInternal; }
    }
    #endregion
    #region Private
    /// <summary>
    /// Initializes the view model.
    /// </summary>
    private void InitializeViewModel()
    {
        Name = Strings.RequestProcessorManagerViewName;
        foreach (var requestProcessor in Model.RequestProcessors)
        {
            AddRequestProcessorViewModel(requestProcessor);
        }
    }

    /// <summary>
    /// Unitializes the view model.
    /// </summary>
    private void UnInitializeViewModel()
    {
        foreach (var requestProcessorDisplayModel in RequestProcessorsOfferedInternal)
        {
            // Each processor view model is disposed before the list is cleared, so their resources
            // are released.
            requestProcessorDisplayModel.Dispose();
        }
        RequestProcessorsOfferedInternal.Clear();
    }

    /// <summary>
    /// Adds the given request processor view model to the list of monitored processors.
    /// </summary>
    /// <param name="requestProcessor"></param>
    private void AddRequestProcessorViewModel(IRequestProcessor requestProcessor)
    {
        var requestProcessorViewModel = new RequestProcessorViewModel(requestProcessor);
        RequestProcessorsOfferedInternal.Add(requestProcessorViewModel);
    }

    /// <summary>
    /// Gets the list of request processors.
    /// </summary>
    private IObservableList<RequestProcessorViewModel> RequestProcessorsOfferedInternal
    {
        get
        {
            return requestProcessors ??
                (requestProcessors = new ThreadSafeObservableCollection<RequestProcessorViewModel>());
        }
    }
    #endregion
    #region Private Properties
    /// <summary>
    /// List request processor view models.
    /// </summary>
    private IObservableList<RequestProcessorViewModel> requestProcessors;
    #endregion
}
