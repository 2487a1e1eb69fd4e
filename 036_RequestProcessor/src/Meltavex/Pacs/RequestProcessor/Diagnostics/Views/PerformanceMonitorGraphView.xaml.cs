/*
 * Draws a live chart of performance counters on a black background, at least 100 by 200 in size,
 * with 10 horizontal and 60 vertical grid divisions. When the DataContext becomes a
 * RequestProcessorPerformanceMonitorViewModel, the view subscribes to PropertyChanged on every
 * counter of that monitor and of each execution-context monitor, and it adds a trace for each
 * counter whose ShowInGraph is true. Toggling ShowInGraph later adds or removes that counter's
 * trace. Replacing the DataContext unsubscribes the old counters and clears every trace before the
 * new model is wired up. The elapsed handler advances the chart's scan position and redraws the
 * traces on the UI thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Timers;
using System.ComponentModel;
using System.Windows.Media;

namespace Meltavex.Pacs.RequestProcessor.Diagnostics.Views
{
  public partial class PerformanceMonitorGraphView : UserControl
  {
    #region Private Delegates
    private delegate void ElapsedDispatchHandler(object sender, ElapsedEventArgs e);
    #endregion

    #region Private Fields
    /// <summary>
    /// Created once in the constructor and kept across DataContext changes; only its traces come
    /// and go.
    /// </summary>
    private TraceChart _graph;
    /// <summary>
    /// The model whose counters are currently subscribed; null while the DataContext is of any
    /// other type.
    /// </summary>
    private RequestProcessorPerformanceMonitorViewModel _model;
    #endregion

    #region Constructor
    public PerformanceMonitorGraphView()
    {
      InitializeComponent();

      // Create and add the graph
      CreateGraph();
    }
    #endregion

    #region Private Methods
    #region Event Handlers
    private void PerformanceMonitorGraphView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Unhook the previous model first, so its counters can no longer add or remove traces on
      // this chart.
      if (_model != null)
      {
        RemovePerformanceMonitorModelPropertyChanged(_model);
      }

      // The cast yields null for any other DataContext type, which leaves the chart empty and
      // nothing subscribed.
      if ((_model = DataContext as RequestProcessorPerformanceMonitorViewModel) != null)
      {
        AddPerformanceMonitorModelPropertyChanged(_model);
      }
    }

    private void PerformanceMonitorCounterModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var performanceMonitorCounter = sender as PerformanceMonitorCounterViewModel;
      var propertyName = e.PropertyName;

      // Other property changes are ignored; only ShowInGraph decides whether a trace exists for
      // the counter.
      if (propertyName == "ShowInGraph")
      {
        // Check if we need to be graphing this value
        if (performanceMonitorCounter.ShowInGraph)
        {
          CreateAndAddDataSeriesModels(performanceMonitorCounter);
        }
        else
        {
          RemoveDataSeriesModels(performanceMonitorCounter);
        }
      }
    }

    private void GraphTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      // A System.Timers Elapsed event arrives on a pool thread, but the chart may only be touched
      // on the UI thread.
      if (Dispatcher.CheckAccess())
      {
        // Properly executing on the UI thread.
        _graph.UpdateTraces(_graph.ScanNextPosition());
        return;
      }

      // Invoke re-enters this method on the UI thread, where CheckAccess is true, and it blocks
      // the timer thread until the update finishes.
      Dispatcher.Invoke(new ElapsedDispatchHandler(GraphTimer_Elapsed), sender, e);
    }
    #endregion

    private void CreateGraph()
    {
      MinWidth = 100;
      MinHeight = 200;
      Padding = new System.Windows.Thickness(20);

      Background = Brushes.Black;

      // Create the graph
      _graph = new TraceChart();
      _graph.HorizontalDivisions = 10u;
      _graph.VerticalDivisions = 60u;
      AddChild(_graph);

      // Create event handlers
      this.DataContextChanged += new DependencyPropertyChangedEventHandler(PerformanceMonitorGraphView_DataContextChanged);
    }

    private void AddPerformanceMonitorModelPropertyChanged(RequestProcessorPerformanceMonitorViewModel model)
    {
      // Counters already flagged ShowInGraph get a trace now, because no later change of the flag
      // will come along to add one.
      foreach (var performanceCounter in model.PerformanceCounters)
      {
        AddPerformanceMonitorCounterModelPropertyChanged(performanceCounter);

        if (performanceCounter.ShowInGraph)
        {
          CreateAndAddDataSeriesModels(performanceCounter);
        }
      }

      // Now add all of the execution contexts
      foreach (var executionContext in model.ExecutionContextPerformanceMonitors)
      {
        foreach (var performanceCounter in executionContext.PerformanceCounters)
        {
          AddPerformanceMonitorCounterModelPropertyChanged(performanceCounter);

          if (performanceCounter.ShowInGraph)
          {
            CreateAndAddDataSeriesModels(performanceCounter);
          }
        }
      }
    }

    private void RemovePerformanceMonitorModelPropertyChanged(RequestProcessorPerformanceMonitorViewModel model)
    {
      foreach (var performanceCounter in model.PerformanceCounters)
      {
        RemovePerformanceMonitorCounterModelPropertyChanged(performanceCounter);
      }

      // Now remove all of the execution contexts
      foreach (var executionContext in model.ExecutionContextPerformanceMonitors)
      {
        foreach (var performanceCounter in executionContext.PerformanceCounters)
        {
          RemovePerformanceMonitorCounterModelPropertyChanged(performanceCounter);
        }
      }

      // Remove any previous graphs
      foreach (var graph in _graph.Plotters.ToList())
      {
        _graph.RemoveTrace(graph);
      }
    }

    private void AddPerformanceMonitorCounterModelPropertyChanged(PerformanceMonitorCounterViewModel model)
    {
      model.PropertyChanged += new PropertyChangedEventHandler(PerformanceMonitorCounterModel_PropertyChanged);
    }

    private void RemovePerformanceMonitorCounterModelPropertyChanged(PerformanceMonitorCounterViewModel model)
    {
      // A new delegate instance still removes the earlier subscription, because delegates compare
      // equal by target and method.
      model.PropertyChanged -= new PropertyChangedEventHandler(PerformanceMonitorCounterModel_PropertyChanged);
    }

    private void CreateAndAddDataSeriesModels(PerformanceMonitorCounterViewModel counter)
    {
      _graph.AddTrace(new CounterGraphViewModel(counter));
    }

    private void RemoveDataSeriesModels(PerformanceMonitorCounterViewModel counter)
    {
      // Single expects exactly one trace whose Model is this counter, matched by reference; zero
      // or several matches throw.
      var graphModel = _graph.Plotters.Single(m => m.Model == counter);
      _graph.RemoveTrace(graphModel);
    }
    #endregion
  }
}
