using System.Collections.Generic;

namespace Meltavex.Pacs.RequestProcessor
{
    /// <summary>
    /// The <code>IRequestScheduler</code> interface defines a strategy-centric approach for 
    /// adjusting the ordering (scheduling) of requests within the request processor.  
    /// Additional behavior could be added to modify the request payloads if necessary.
    /// </summary>
    public interface IRequestScheduler 
    {
        /// <summary>
        /// Picks the next request to run from the pending set for the given execution context; the
        /// strategy decides the order.
        /// </summary>
        IRequest GetNextRequest(IEnumerable<IRequest> requests, IRequestExecutionContext executionContext);
    }   
}
