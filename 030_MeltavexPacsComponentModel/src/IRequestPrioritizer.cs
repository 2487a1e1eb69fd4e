/*
 * Declares a disposable policy that picks which pending request to process next.
 */
namespace Meltavex.Pacs.ComponentModel
{
    using System.Collections.Generic;

    public interface IRequestPrioritizer : System.IDisposable
    {
        /// <summary>
        /// Given the pending requests, returns the one to process next.
        /// </summary>
        IRequest GetNextRequest(IEnumerable<IRequest> requests);
    }

}
