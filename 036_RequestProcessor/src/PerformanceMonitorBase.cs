/*
 * Base for a named monitor that owns a list of uniquely named counters and a stopwatch started at
 * construction. Subclasses fill the list in InitializeInstance through
 * AddPerformanceMonitorCounter. Reset restarts the stopwatch and zeros every counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Pacs.RequestProcessor;

internal abstract class PerformanceMonitorBase : IPerformanceMonitor
{
  #region Private Fields
  private System.Diagnostics.Stopwatch _stopwatch;
  private IList<PerformanceMonitorCounter> _performanceCounters;
  private string _name;
  private string _description;
  #endregion

  #region Constructor
  public PerformanceMonitorBase(string name, string description)
  {
    Name = name;
    Description = description;
    _stopwatch = new System.Diagnostics.Stopwatch();
    _stopwatch.Start();

    // InitializeInstance is dispatched virtually from the base constructor, so an override runs
    // before the derived constructor's body and must not rely on fields that body sets.
    InitializeInstance();
  }
  #endregion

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

  public TimeSpan ElapsedTime
  {
    get { return _stopwatch.Elapsed; }
  }

  public IEnumerable<PerformanceMonitorCounter> PerformanceCounters
  {
    get { return CounterCollection; }
  }

  #region Private
  /// <summary>
  /// Built on first access, so it already exists when InitializeInstance adds counters during
  /// construction.
  /// </summary>
  private IList<PerformanceMonitorCounter> CounterCollection
  {
    get
    {
      if (_performanceCounters == null)
      {
        _performanceCounters = new List<PerformanceMonitorCounter>();
      }

      return _performanceCounters;
    }
  }
  #endregion
  #endregion

  #region Explicitly Implemented Interfaces
  #region IPerformanceMonitor Members
  /// <summary>
  /// Exposes the same list as the public property, typed as the interface.
  /// </summary>
  IEnumerable<IPerformanceMonitorCounter> IPerformanceMonitor.PerformanceCounters
  {
    get { return CounterCollection; }
  }
  #endregion
  #endregion

  #region Virtual Methods
  public virtual void Reset()
  {
    _stopwatch.Stop();
    _stopwatch.Reset();
    _stopwatch.Start();

    foreach (PerformanceMonitorCounter counter in CounterCollection)
    {
      counter.ResetValues();
    }
  }

  protected virtual void AddPerformanceMonitorCounter(PerformanceMonitorCounter value)
  {
    // Names must be unique: a second counter with an equal name throws ArgumentException, which
    // keeps name lookups such as FindCounter unambiguous.
    if (CounterCollection.SingleOrDefault(m => m.Name == value.Name) != null)
    {
      throw new System.ArgumentException("A value already exists with the given name.");
    }

    CounterCollection.Add(value);
  }

  protected virtual void RemovePerformanceMonitorCounter(PerformanceMonitorCounter value)
  {
    CounterCollection.Remove(value);
  }
  #endregion

  #region Abstract Methods
  protected abstract void InitializeInstance();
  #endregion
}
