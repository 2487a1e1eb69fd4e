using System;
using System.ComponentModel;

namespace Meltavex.Pacs.RequestProcessor
{
    /// <summary>
    /// The <code>RequestState</code> enumeration defines the various lifecycle states that
    /// a request transitions through.  Each of these lifecycle states are reported within the
    /// asynchronous callback so that callers can switch within the callback to determine
    /// the type of event that occurred and provide the appropriate handling.
    /// </summary>
    public enum RequestState
    {
        /// <summary>
        /// Indicates that the current state of the request is unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// Indicates that the request is pending execution.
        /// </summary>
        Pending,

        /// <summary>
        /// Indicates that the request is currently executing.
        /// </summary>
        Executing,

        /// <summary>
        /// Indicates that the request has received a cancellation notice. 
        /// </summary>
        /// <remarks>
        /// An overall request execution may not stop immediately if the asynchronous request
        /// thread is currently sleeping or running in process.  Consult the underlying
        /// request notes for more information about the behavior of the request once a cancel
        /// is received, either during process execution or while the request is sleeping.
        /// </remarks>
        Cancelled,

        /// <summary>
        /// Indicates that the request has completed execution.
        /// </summary>
        /// <remarks>
        /// This request may not have actually finished doing work upon notification of doing
        /// work.  The request process implementation must be examined to determine the state of 
        /// the request upon the completion callback and whether or not the prior and subsequent
        /// methods are good to use.  Although the request may be completed from an asynchronous
        /// performer's standpoint, the callback could still be running, so any access done
        /// within this callback must be guarded or performed in a synchronous fashion.
        /// </remarks>
        Completed,

        /// <summary>
        /// Indicates that the request has received some kind of unrecoverable error.
        /// </summary>
        Error,
    }

    /// <summary>
    /// The <code>IRequest</code> interface abstraction allows you to create custom
    /// request definition implementations that do work, while the request processor 
    /// provides the sequencing and execution structure.
    /// </summary>
    public interface IRequest : IDisposable 
    {
        /// <summary>
        /// Returns the current request state indicating how the request is performing.
        /// </summary>
        RequestState State {get;}

        /// <summary>
        /// Returns the current state data associated with the request's current state.
        /// This is state-specific data that may be returned as a result of a request
        /// being executed.
        /// </summary>
        object StateData {get;}

        /// <summary>
        /// Executes this request.
        /// </summary>
        void Execute();

        /// <summary>
        /// Cancels the execution of this request.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Provides a point were progress status callbacks are made during the
        /// execution of a request.
        /// </summary>
        event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Provides a completion point for all work performed in execution of the request, whether
        /// it is successful or unsuccessful.
        /// </summary>
        event AsyncCompletedEventHandler Completed;
    }
}
