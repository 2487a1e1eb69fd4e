using System;
using System.Collections.Generic;

namespace Meltavex.Pacs.RequestProcessor
{
    /// <summary>
    /// The <code>IPerformanceMonitor</code> is a service interface used to capture and return
    /// performance counters associated with this particular performance monitor.
    /// </summary>
    public interface IPerformanceMonitor
    {
        /// <summary>
        /// Returns the name of the performance monitor.
        /// </summary>
        string Name {get;}

        /// <summary>
        /// Returns the description of the performance monitor.
        /// </summary>
        string Description {get;}

        /// <summary>
        /// Returns the elapsed time this performance monitor has been updating counters for.
        /// </summary>
        TimeSpan ElapsedTime {get;}

        /// <summary>
        /// Returns the list of performance monitor counter objects that are being monitored.
        /// </summary>
        IEnumerable<IPerformanceMonitorCounter> PerformanceCounters {get;}

        /// <summary>
        /// Resets the internal performance counter values and statistics.
        /// </summary>
        void Reset();
    }
}
