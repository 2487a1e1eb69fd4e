using System;
using System.ComponentModel;
using System.Timers;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.RequestProcessor;
using System.Windows.Media;

/// <summary>
/// Wraps one counter for binding; it shares the monitor's timer so all counters of a monitor
/// refresh together.
/// </summary>
internal sealed class PerformanceMonitorCounterViewModel :
    ViewModel<IPerformanceMonitorCounter>, ISelectable
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="model">Model that this object presents a view of.</param>
    /// <param name="snapShotTimer">Timer for snapshots.</param>
    public PerformanceMonitorCounterViewModel(IPerformanceMonitorCounter model, System.Timers.Timer snapShotTimer)
        : base(model)
    {
        _snapShotTimer = snapShotTimer;
        // Subscribing here ties this view model to the shared timer; Dispose must unsubscribe or
        // the timer keeps it alive.
        _snapShotTimer.Elapsed += OnTimerElapsed;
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
            // Unsubscribe before dropping the reference, since the timer is owned and disposed by
            // the parent monitor view model.
            _snapShotTimer.Elapsed -= OnTimerElapsed;
            _snapShotTimer = null;
            UnInitializeViewModel();
        }
        base.Dispose(disposing);
    }
    #endregion
    #region Properties
    #region ISelectable Members

    /// <summary>
    /// When set to true this viewmodel is select.
    /// </summary>
    private bool _isSelected = false;
    
    /// <summary>
    /// When set to true this viewmodel is select.
    /// </summary>
    public bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            if (value != _isSelected)
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
    }

    #endregion

    /// <summary>
    /// Gets the description for this counter.
    /// </summary>
    public string Description
    {
        get { return Model.Description; }
    }

    /// <summary>
    /// Gets the running value.
    /// </summary>
    public ulong Value
    {
        get { return Model.Value; }
    }

    /// <summary>
    /// Gets the last confirmed value.
    /// </summary>
    public ulong LastValue
    {
        get { return Model.LastValue; }
    }

    /// <summary>
    /// Gets the average value.
    /// </summary>
    public ulong AverageValue
    {
        get { return Model.AverageValue; }
    }

    /// <summary>
    /// Gets the minimum value.
    /// </summary>
    public ulong MinimumValue
    {
        get { return Model.MinimumValue; }
    }

    /// <summary>
    /// Gets the maximum value.
    /// </summary>
    public ulong MaximumValue
    {
        get { return Model.MaximumValue; }
    }

    /// <summary>
    /// Gets or sets whether this counter should be shown in the graph.
    /// </summary>
    public bool ShowInGraph
    {
        get { return _showInGraph; }
        set
        {
            if (value != _showInGraph)
            {
                _showInGraph = value;
                OnPropertyChanged("ShowInGraph");
            }
        }
    }

    /// <summary>
    /// Gets or sets the graph scale.
    /// </summary>
    public double GraphScale
    {
        get { return _graphScale; }
        set
        {
            if (value != _graphScale)
            {
                _graphScale = value;
                OnPropertyChanged("GraphScale");
            }
        }
    }

    /// <summary>
    /// Gets the color of the counter line in a graph.
    /// </summary>
    public SolidColorBrush ShapeFill
    {
        get
        {
            // The brush is created once and cached, so a counter keeps the same colour for its
            // lifetime.
            if (_shapeFill == null)
            {
                // Note that this solution is far from perfect because of the limited ability of the Random class
                Random random
                    = new Random(Int32.Parse(Guid.NewGuid().ToString().Substring(0, 8),
                    System.Globalization.NumberStyles.HexNumber));
                // The seed is taken from the first eight hex digits of a new Guid so counters
                // created in the same tick do not get the same colour, as equal time-based seeds
                // would give.
                _shapeFill = new SolidColorBrush(
                        Color.FromRgb((byte)random.Next(0, 256), (byte)random.Next(0, 256), (byte)random.Next(0, 256)));
            }

            return _shapeFill;
        }
    }
    #endregion

    #region Event Handlers
    /// <summary>
    /// Raised on a timer thread, not the UI thread; the model values are only read again when
    /// bindings respond to these notifications.
    /// </summary>
    void OnTimerElapsed(object sender, ElapsedEventArgs e)
    {
        // Property changes are needed to cause a refresh of graph display since we're using bindings.
        OnPropertyChanged("Value");
        OnPropertyChanged("LastValue");
        OnPropertyChanged("AverageValue");
        OnPropertyChanged("MinimumValue");
        OnPropertyChanged("MaximumValue");
    }
    #endregion
    #region Private
    private void InitializeViewModel()
    {
        // Initialize this viewmodel.
        Name = Model.Name;
    }

    private void UnInitializeViewModel()
    {
        // Un-Initialize this viewmodel.
    }
    #endregion
    #region Private Properties
    private bool _showInGraph = true;
    private System.Timers.Timer _snapShotTimer;
    private double _graphScale = 1.0;
    private SolidColorBrush _shapeFill;
    #endregion
}
