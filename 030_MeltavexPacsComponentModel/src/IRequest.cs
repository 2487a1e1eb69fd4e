namespace Meltavex.Pacs.ComponentModel
{
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Encapsulates a request, that can be submitted asynchronously, and reports on its progress and completion.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1040:AvoidEmptyInterfaces", Justification = "Created for type safety of the request processor.")]
    public interface IRequest
    {
        /// <summary>
        /// Notifies of the request's progress during its processing.
        /// </summary>
        event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Notifies when the request has completed processing.
        /// </summary>
        event AsyncCompletedEventHandler Completed;
    }
}
