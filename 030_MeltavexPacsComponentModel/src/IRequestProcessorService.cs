namespace Meltavex.Pacs.ComponentModel
{
    using System;
    using System.ComponentModel;
    using System.Threading;

    /// <summary>
    /// Encapsulates an iterative processor for service requests, which can also make use of request priorities.
    /// This interface essentially defines a component that owns its request queue.  
    /// </summary>
    public interface IRequestProcessorService : IComponent, IDisposable
    {
        /// <summary>
        /// Gets or sets the policy for prioritizing the queue.
        /// </summary>
        IRequestPrioritizer RequestPrioritizer { get; set; }
        
        /// <summary>
        /// Gets or sets the priority for the service itself.
        /// </summary>
        ThreadPriority ServicePriority { get; set; }

        /// <summary>
        /// Submits a request to be processed.
        /// </summary>
        /// <param name="request">The request to be submitted.</param>
        void SubmitRequest(IRequest request);

        /// <summary>
        /// Requests cancellation of a specific request.
        /// </summary>
        /// <param name="request">The request to be cancelled.</param>
        void CancelRequest(IRequest request);

        /// <summary>
        /// Cancels all requests.
        /// </summary>
        void CancelAllRequests();

    }

    /// <summary>
    /// Strongly typed specialization of the IRequestProcessorService for synchronization among a specific set of objects.
    /// </summary>
    /// <typeparam name="REQUEST_TYPE">The type of IRequest that will be processed.</typeparam>
    public interface IRequestProcessorService<REQUEST_TYPE> : IRequestProcessorService
        where REQUEST_TYPE : IRequest
    {
        /// <summary>
        /// Typed overload that accepts only the request type this processor handles.
        /// </summary>
        void SubmitRequest(REQUEST_TYPE request);

        /// <summary>
        /// Typed counterpart of the untyped cancel; it applies only to requests of the processed
        /// type.
        /// </summary>
        void CancelRequest(REQUEST_TYPE request);
    }
}
