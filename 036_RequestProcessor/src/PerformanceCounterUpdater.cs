/*
 * Applies counter updates by name across a set of monitors. IncrementCounter and SetCounter each
 * look the name up in every monitor and update each match, so one call can touch several monitors,
 * and monitors lacking the name are skipped. A null monitor list makes both calls do nothing.
 */
using System;
using System.Collections.Generic;

internal sealed class PerformanceCounterUpdater
{
  #region Private Fields
  private IEnumerable<PerformanceMonitorBase> _performanceCounters;
  #endregion

  #region Constructor
  public PerformanceCounterUpdater(IEnumerable<PerformanceMonitorBase> performanceCounters)
  {
    _performanceCounters = performanceCounters;
  }
  #endregion

  #region Public Methods
  public void IncrementCounter(string counterName)
  {
    if (_performanceCounters == null)
    {
      return;
    }

    foreach (var performanceCounter in _performanceCounters)
    {
      var counter = performanceCounter.FindCounter(counterName);
      if (counter != null)
      {
        counter.Increment();
      }
    }
  }

  public void SetCounter(string counterName, UInt64 newValue)
  {
    if (_performanceCounters == null)
    {
      return;
    }

    foreach (var performanceCounter in _performanceCounters)
    {
      var counter = performanceCounter.FindCounter(counterName);
      if (counter != null)
      {
        // RecordValue also refreshes the counter's average, minimum and maximum, while Increment
        // clears them.
        counter.RecordValue(newValue);
      }
    }
  }
  #endregion
}
