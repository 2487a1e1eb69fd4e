namespace Meltavex.Pacs.RequestProcessor
{
    /// <summary>
    /// The <code>IRequestExecutionContext</code> interface defines a reference to an execution
    /// context by a request executor.  The execution context provides important framework information
    /// to help aid in the processing of requests through the reference request processor.
    /// </summary>
    public interface IRequestExecutionContext
    {
        /// <summary>
        /// Returns a unique identifier for the request executor's execution context.
        /// </summary>
        long ID {get;}
 
        /// <summary>
        /// Returns the specific performance monitor for a particular request executor's
        /// execution context.
        /// </summary>
        /// <remarks>
        /// This monitor measures the performance of an individual performer thread's execution
        /// context.  If you need to measure the performance a the entire request processor you
        /// may use the <code>PerformanceMonitor</code> property of <code>IRequestProcessor</code>
        /// request processor interface.
        /// </remarks>
        IPerformanceMonitor PerformanceMonitor {get;}
    }
}
