using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.ComponentModel
{
    /// <summary>
    /// Responsible for returning the next request based upon a specified order. For example, could be first-in, last-out etc.
    /// This may be a one time operation for a given IEnumerable.
    /// </summary>
    sealed class PacsComponentIRequestPrioritizer : Model, IRequestPrioritizer
    {
        /// <param name="requests">The available requests to prioritize.</param>
        /// <returns>The next request based upon this prioritizer object.</returns>
        public IRequest GetNextRequest(IEnumerable<IRequest> requests)
        {
            // Takes the first element, so the order is whatever the sequence gives. Count walks
            // the whole sequence and ElementAt starts it again, so a one-pass sequence may yield
            // nothing. A null argument throws.
            if (requests.Count() > 0)
            {
                return requests.ElementAt(0);
            }
            else
            {
                return null;
            }
        }
    }
}
