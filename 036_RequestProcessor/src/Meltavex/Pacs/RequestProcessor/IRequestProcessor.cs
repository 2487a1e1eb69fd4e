using System;
using System.Threading;
using System.ComponentModel;

namespace Meltavex.Pacs.RequestProcessor
{
    /// <summary>
    /// The <code>IRequestProcessor</code> interface defines the functionality 
    /// characteristics associated with a service which handles and schedules, 
    /// coordinates, and executes work on behalf of a set of consumers of this service.
    /// In addition, it provides performance counters indicating the load of work 
    /// as well as other critical information which may be of use to a consumer of
    /// the request processor service.
    /// </summary>
    /// <remarks>
    /// A request processor accepts individual <code>IRequest</code> objects containing
    /// individually defined methods of work (their own custom implementation of 
    /// code) which the request processor processes based on the configured policy such
    /// as the number of worker threads to manage, how to schedule execution of the 
    /// requests, and other parameters.  The quantitative results, such as performance
    /// information, is provided, however it is important to note that the actual
    /// correlation and generation of qualitative data is left up to the consumer 
    /// of the request results, as only the consumer has the ability to deduce and 
    /// derive meaning from the quantitative results provided by the request processor
    /// itself.
    /// </remarks>
    public interface IRequestProcessor : IDisposable 
    {
        /// <summary>
        /// Returns the name of the request processor.
        /// </summary>
        string Name {get;}

        /// <summary>
        /// Returns a descriptive entry describing this particular request processor 
        /// implementor.
        /// </summary>
        string Description {get;}

        /// <summary>
        /// Gets or sets the maximum allowed concurrent requests that this request processor
        /// should support.
        /// </summary>
        UInt32 MaximumConcurrentRequests {get; set;}

        /// <summary>
        /// Returns the performance monitor for this request processor, which represents the
        /// collection of data for all underlying request processor performer threads.
        /// </summary>
        IRequestProcessorPerformanceMonitor PerformanceMonitor {get;}

        /// <summary>
        /// Gets or sets the request scheduler implementation that will determine the 
        /// ordering and scheduling of requests.
        /// </summary>
        IRequestScheduler RequestScheduler {get; set;}

        /// <summary>
        /// Gets or sets the worker thread priority that the request processor should use
        /// when configuring the underlying worker threads.  This will influence the OS
        /// scheduling of these request processor worker/performer threads.
        /// </summary>
        ThreadPriority ServicePriority {get; set;}

        /// <summary>
        /// Submits an <code>IRequest</code> implementation request object to the request processor
        /// for the request processor to perform.
        /// </summary>
        /// <param name="request">
        /// The IRequest request to execute through the request processor.
        /// </param>
        void SubmitRequest(IRequest request);

        /// <summary>
        /// Purges all pending request that the request processor has in its queue.  Once
        /// a purge has been issues no other requests will be processed until the purge
        /// has completed.
        /// </summary>
        void Purge();
 
        /// <summary>
        /// Returns the progress of a particular IRequest.
        /// </summary>
        event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Provides a point where events are raised to indicate that a request has completed.
        /// </summary> 
        event EventHandler Completed;
    }
}
