using System;
using System.Linq;
using Meltavex.Pacs.RequestProcessor;

/// <summary>
/// A single counter holding its current value, the previous value, and the running average, minimum
/// and maximum of the values recorded with RecordValue. Increment bumps the value by one and clears
/// the three statistics; ResetValues zeros everything, including the sample count.
/// </summary>
internal sealed class PerformanceMonitorCounter : IPerformanceMonitorCounter
{
  #region Private Fields
  private UInt64 _count;
  private string _name;
  private string _description;
  private UInt64 _lastValue;
  private UInt64 _currentValue;
  private UInt64 _averageValue;
  private UInt64 _minimumValue;
  private UInt64 _maximumValue;
  #endregion

  #region Constructor
  public PerformanceMonitorCounter(string name, string description)
  {
    Name = name;
    Description = description;

    Value = 0;
    LastValue = 0;
    AverageValue = 0;
    MinimumValue = 0;
    MaximumValue = 0;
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

  public UInt64 Value
  {
    get { return _currentValue; }
    private set { _currentValue = value; }
  }

  public UInt64 LastValue
  {
    get { return _lastValue; }
    private set { _lastValue = value; }
  }

  public UInt64 AverageValue
  {
    get { return _averageValue; }
    private set { _averageValue = value; }
  }

  public UInt64 MinimumValue
  {
    get { return _minimumValue; }
    private set { _minimumValue = value; }
  }

  public UInt64 MaximumValue
  {
    get { return _maximumValue; }
    private set { _maximumValue = value; }
  }
  #endregion

  #region Public Methods
  public void Increment()
  {
    _count++;
    // The old value becomes LastValue, then Value grows by one; for example, with Value 7 this
    // leaves LastValue 7 and Value 8.
    LastValue = Value++;
    AverageValue = 0;
    MinimumValue = 0;
    MaximumValue = 0;
  }

  public void RecordValue(UInt64 newValue)
  {
    _count++;
    LastValue = Value;
    Value = newValue;
    // Integer running mean: an average of 10 over 2 samples, followed by a record of 16, gives
    // count 3 and (10*2+16)/3 = 12; a record of 15 instead gives 35/3 = 11, truncated.
    AverageValue = CalculateAverageValue(newValue);
    MinimumValue = CalculateMinimumValue(newValue);
    MaximumValue = CalculateMaximumValue(newValue);
  }

  public void ResetValues()
  {
    _count = 0;
    Value = 0;
    LastValue = 0;
    AverageValue = 0;
    MinimumValue = 0;
    MaximumValue = 0;
  }
  #endregion

  #region Private Methods
  private UInt64 CalculateAverageValue(UInt64 newValue)
  {
    // _count cannot be 0 here.
    return ((AverageValue * (_count - 1)) + newValue) / _count;
  }

  private UInt64 CalculateMinimumValue(UInt64 newValue)
  {
    // On the first sample the stored minimum is still 0, so the new value is taken outright rather
    // than compared with 0.
    if (_count == 1)
    {
      return newValue;
    }
    else
    {
      return Math.Min(MinimumValue, newValue);
    }
  }

  private UInt64 CalculateMaximumValue(UInt64 newValue)
  {
    if (_count == 1)
    {
      return newValue;
    }
    else
    {
      return Math.Max(MaximumValue, newValue);
    }
  }
  #endregion
}
