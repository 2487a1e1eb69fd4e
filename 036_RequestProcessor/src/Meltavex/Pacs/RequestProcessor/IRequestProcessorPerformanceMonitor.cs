using System;
using System.Collections.Generic;

namespace Meltavex.Pacs.RequestProcessor
{
    /// <summary>
    /// The <code>IRequestProcessorPerformanceMonitor</code> interface defines behavior relating
    /// to the monitoring of performance factors within a request processor.
    /// </summary>
    public interface IRequestProcessorPerformanceMonitor : IPerformanceMonitor
    {
        /// <summary>
        /// Returns the numer of request performers that this moinitor is responsible for
        /// monitoring performance for.
        /// </summary>
        UInt32 NumberOfThreads {get;}

        /// <summary>
        /// Returns the collection of performance monitors from each individual request
        /// performer within the request processor.
        /// </summary>
        IEnumerable<IPerformanceMonitor> ExecutionContextPerformanceMonitors {get;}
    }   
}
