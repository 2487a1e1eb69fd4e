namespace Meltavex.Pacs.Documents
{
    /// <summary>
    /// Represents the state of a document.
    /// </summary>
    public enum DocumentState
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// Newly constructed.
        /// </summary>
        New,

        /// <summary>
        /// Preparing to load (e.g., awaiting Material selection)
        /// </summary>
        Initialized,

        /// <summary>
        /// Loading in progress.
        /// </summary>
        Loading,

        /// <summary>
        /// All files loaded.
        /// </summary>
        Loaded,

        /// <summary>
        /// Saving in progress.
        /// </summary>
        Saving,

        /// <summary>
        /// Cancellation in progress.
        /// </summary>
        Cancelling,

        /// <summary>
        /// Error occurred.
        /// </summary>
        Error,

        /// <summary>
        /// Closed.
        /// </summary>
        Closed,
    }

    /// <summary>
    /// Status of last load operation.
    /// </summary>
    public enum LoadCompletedStatus
    {
        /// <summary>
        /// Unknown (not yet resolved).
        /// </summary>
        Unknown,

        /// <summary>
        /// Load successful.
        /// </summary>
        Success,

        /// <summary>
        /// Load cancelled.
        /// </summary>
        Canceled,

        /// <summary>
        /// Error loading.
        /// </summary>
        Error,
    }
}
