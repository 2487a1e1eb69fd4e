using System;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.Pacs.RequestProcessor.Resources;

/// <summary>
/// Owns the snapshot timer shared by all its counter view models; the interval is in seconds and
/// defaults to 1.
/// </summary>
internal class PerformanceMonitorViewModel :
      ViewModel<IPerformanceMonitor>
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="model">Model that this object presents a view of.</param>
    public PerformanceMonitorViewModel(IPerformanceMonitor model)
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

    public string ElapsedTime
    {
        // Only hours, minutes and seconds are shown, so days are dropped: 1 day 2 h 3 min 4 s
        // displays as 02:03:04.
        get { return string.Format("{0:00}:{1:00}:{2:00}", this.Model.ElapsedTime.Hours, this.Model.ElapsedTime.Minutes, this.Model.ElapsedTime.Seconds); }
    }

    public virtual uint SnapshotInterval
    {
        get { return _snapshotInterval; }
        set
        {
            if (value != _snapshotInterval)
            {
                _snapshotInterval = value;
                // Restarting the timer applies the new interval at once rather than after the
                // current period.
                SetSnapshotInterval(_snapshotInterval);
            }
        }
    }

    /// <summary>
    /// Gets list of performance counter view models.
    /// </summary>
    public IObservableEnumerable<PerformanceMonitorCounterViewModel> PerformanceCounters
    {
        get { return PerformanceCountersOfferedInternal; }
    }
    #endregion
    #region Command Properties

    /// <summary>
    /// Gets the command view model for reseting all counters.
    /// </summary>
    public CommandViewModel ResetCountersCommandViewModel
    {
        get
        {
            return resetCountersCommandViewModel ?? (resetCountersCommandViewModel =
                new CommandViewModel(new DelegateCommand(ResetCounters))
                    {
                        Name = Strings.ResetCountersCommandName,
                        Description =
                            Strings.ResetCountersCommandDescription
                    });
        }
    }


    /// <summary>
    /// Gets the command view model for selecting all performance counters for viewing in the graph display.
    /// </summary>
    public CommandViewModel SelectAllCountersCommand
    {
        get
        {
            return selectAllCountersCommandViewModel ?? (selectAllCountersCommandViewModel =
                new CommandViewModel(new DelegateCommand(SelectAllCounters, CanSelectCounters))
                    {
                        Name = Strings.SelectAllCountersCommandName,
                        Description =
                            Strings.SelectAllCountersCommandDescription
                    });
        }
    }


    /// <summary>
    /// Gets the command view model for removing all performance counters from the graph display.
    /// </summary>
    public CommandViewModel DeselectAllCountersCommand
    {
        get
        {
            return deselectAllCountersCommandViewModel ?? (deselectAllCountersCommandViewModel =
                new CommandViewModel(new DelegateCommand(DeselectAllCounters, CanDeselectCounters))
                    {
                        Name = Strings.DeselectAllCountersCommandName,

                        Description =
                            Strings.DeselectAllCountersCommandDescription
                    });
        }
    }
    #endregion
    #region Private Properties

    /// <summary>
    /// Gets the list of performance monitor counters.
    /// </summary>
    private IObservableList<PerformanceMonitorCounterViewModel> PerformanceCountersOfferedInternal
    {
        get
        {
            return countersOffered ??
                (countersOffered = new ThreadSafeObservableCollection<PerformanceMonitorCounterViewModel>());
        }
    }
    #endregion
    #region Event Handlers
    /// <summary>
    /// Fires on a thread pool thread every interval.
    /// </summary>
    private void _snapShotTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
        UpdatePerformanceMonitorProperties();
    }

    /// <summary>
    /// Handles any of the individual counter view models that fire a property changed event.
    /// </summary>
    /// <param name="sender">The counter view model initiating the event.</param>
    /// <param name="e">The details of the event.</param>
    private void counterViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // During a bulk select or deselect the per-counter notifications are ignored and the
        // commands are reassessed once at the end.
        if (!isClearing)
        {
            switch (e.PropertyName)
            {
                case "ShowInGraph":
                    AssessUpdateCommands();
                    break;
            }
        }
    }
    #endregion
    #region Protected
    /// <summary>
    /// Updates the performance monitor properties that require continuous updating.
    /// </summary>
    protected virtual void UpdatePerformanceMonitorProperties()
    {
        OnPropertyChanged("ElapsedTime");
    }
    #endregion
    #region Private

    /// <summary>
    /// Initializes the view model and sub-objects.
    /// </summary>
    private void InitializeViewModel()
    {
        // Create a timer in order to take a 'snapshot' of the counters at every snapshot interval.
        _snapShotTimer = new System.Timers.Timer
        {
            AutoReset = true
        };

        // Set up counter view models.

        foreach (IPerformanceMonitorCounter counter in Model.PerformanceCounters)
        {
            AddCounterViewModel(counter);
        }

        _snapShotTimer.Elapsed += _snapShotTimer_Elapsed;
        // The timer starts with its default interval and is then restarted with the configured
        // one.
        _snapShotTimer.Start();
        // Setting the interval here applies the default of 1 second, since the field setter is not
        // run at construction.
        SetSnapshotInterval(SnapshotInterval);
    }

    private void UnInitializeViewModel()
    {
        _snapShotTimer.Elapsed -= _snapShotTimer_Elapsed;
        // Stop the performance monitor interval timer.
        _snapShotTimer.Stop();
        // Stop before Dispose so no further Elapsed callbacks reach this object; counter view
        // models still hold the disposed timer until they are disposed.
        _snapShotTimer.Dispose();
        _snapShotTimer = null;
    }

    private void SetSnapshotInterval(uint snapshotInterval)
    {
        _snapShotTimer.Stop();
        // Seconds to milliseconds: an interval of 5 gives 5000 ms. A value of 0 gives a zero
        // interval, which System.Timers.Timer rejects.
        _snapShotTimer.Interval = snapshotInterval * 1000;
        _snapShotTimer.Start();
    }

    /// <summary>
    /// Creates a counter view model and adds it to the graph list.
    /// </summary>
    /// <param name="counter">The counter model to add.</param>
    private void AddCounterViewModel(IPerformanceMonitorCounter counter)
    {
        // The counter view model receives the shared timer, so it must be created after the timer
        // exists.
        var counterViewModel = new PerformanceMonitorCounterViewModel(counter, _snapShotTimer);
        counterViewModel.PropertyChanged += counterViewModel_PropertyChanged;
        PerformanceCountersOfferedInternal.Add(counterViewModel);
    }

    /// <summary>
    /// Determins whether there are any counters that are not displayed in the graph.
    /// </summary>
    /// <param name="param">Not used.</param>
    /// <returns>True if there are any counters that are not graphed.</returns>
    private bool CanSelectCounters(object param)
    {
        // Enabled while at least one counter is not graphed; false on an empty list.
        return PerformanceCountersOfferedInternal.Where(counter => counter.ShowInGraph).Count() < PerformanceCountersOfferedInternal.Count;
    }

    /// <summary>
    /// Determines whether there are any counters that are displayed in the graph.
    /// </summary>
    /// <param name="param">Not used.</param>
    /// <returns>True if there are any counters that are graphed.</returns>
    private bool CanDeselectCounters(object param)
    {
        // Enabled while at least one counter is graphed; false on an empty list.
        return PerformanceCountersOfferedInternal.Where(counter => counter.ShowInGraph).Count() > 0;
    }


    /// <summary>
    /// Adds all performance counters to graph.
    /// </summary>
    /// <param name="param">Not used.</param>
    private void SelectAllCounters(object param)
    {
        isClearing = true;
        foreach (var counter in PerformanceCountersOfferedInternal)
        {
            counter.ShowInGraph = true;
        }
        isClearing = false;
        AssessUpdateCommands();
    }

    /// <summary>
    /// Removes all performance counters from the graph.
    /// </summary>
    /// <param name="param">Not used.</param>
    private void DeselectAllCounters(object param)
    {
        isClearing = true;
        foreach (var counter in PerformanceCountersOfferedInternal)
        {
            counter.ShowInGraph = false;
        }
        isClearing = false;
        AssessUpdateCommands();
    }

    /// <summary>
    /// Resets all of the performance counters (not including average).
    /// </summary>
    /// <param name="notUsed">Not used.</param>
    private void ResetCounters(object notUsed)
    {
        Model.Reset();
    }

    /// <summary>
    /// Assesses which commands can be executed and updates bindings.
    /// </summary>
    private void AssessUpdateCommands()
    {
        ((DelegateCommand)SelectAllCountersCommand.Model).RaiseCanExecuteChanged();
        ((DelegateCommand)DeselectAllCountersCommand.Model).RaiseCanExecuteChanged();
    }
    #endregion

    #region Private Properties
    /// <summary>
    /// Seconds between refreshing counters.
    /// </summary>
    private uint _snapshotInterval = 1;

    /// <summary>
    /// Bool that tracks when we are clearing the graph counters in bulk.
    /// </summary>
    bool isClearing;

    /// <summary>
    /// Timer for keeping track of snapshots.
    /// </summary>
    private System.Timers.Timer _snapShotTimer;

    /// <summary>
    /// Command view model for clearing all counters.
    /// </summary>
    private CommandViewModel resetCountersCommandViewModel;

    /// <summary>
    /// Command view model for showing all performance counters in the graph.
    /// </summary>
    private CommandViewModel selectAllCountersCommandViewModel;

    /// <summary>
    /// Command view model for removing all performance counters from the graph.
    /// </summary>
    private CommandViewModel deselectAllCountersCommandViewModel;

    /// <summary>
    /// List of all performance counters that we offer.
    /// </summary>
    private IObservableList<PerformanceMonitorCounterViewModel> countersOffered;
    #endregion
}
