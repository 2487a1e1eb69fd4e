using System;

namespace Meltavex.Pacs.RequestProcessor
{
    /// <summary>
    /// The <code>IPerformanceMonitorCounter</code> interface provides access to a single performance
    /// counter, with a counter name, description, value, as well as statistics relating to the 
    /// collection of measured data samples collected from the counter (minimum, average and 
    /// maximum values).
    /// </summary>
    public interface IPerformanceMonitorCounter
    {
        /// <summary>
        /// Returns the name of the performance monitor counter object.
        /// </summary>
        string Name {get;}

        /// <summary>
        /// Returns the description of the performance monitor counter object.
        /// </summary>
        string Description {get;}

        /// <summary>
        /// Returns the current performance counter value being monitored.
        /// </summary>
        UInt64 Value {get;}

        /// <summary>
        /// Returns the last performance counter value measured BEFORE the current 
        /// Value was measured.
        /// </summary>
        UInt64 LastValue {get;}

        /// <summary>
        /// Returns the average performance counter value measured.
        /// </summary>
        UInt64 AverageValue {get;}

        /// <summary>
        /// Returns the minimum performance counter value measured.
        /// </summary>
        UInt64 MinimumValue {get;}

        /// <summary>
        /// Returns the maximum performance counter value measured.
        /// </summary>
        UInt64 MaximumValue {get;}
    }
}
