namespace Meltavex.Pacs.ComponentModel
{
    /// <summary>
    /// Encapsulates a component whose processing can be suspended and resumed.
    /// </summary>
    public interface ISuspendable
    {
        /// <summary>
        /// Gets whether this request is suspended.
        /// </summary>
        bool IsSuspended { get; }
        /// <summary>
        /// Resumes processing of requests in the queue.
        /// </summary>
        void Resume();
        /// <summary>
        /// Resumes processing of requests in the queue.
        /// </summary>
        /// <param name="processChanges">Determines whether requests that could not be updated are to be nonetheless processed upon resumption.</param>
        void Resume(bool processChanges);
        /// <summary>
        /// Stops processing of queued requests until Resume is called; IsSuspended reports this
        /// state.
        /// </summary>
        void Suspend();
    }
}
