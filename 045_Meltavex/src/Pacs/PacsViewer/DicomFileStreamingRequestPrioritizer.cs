/*
 * Serves pixel-data chunk streaming requests in the order they are given. The first pending
 * request is returned, or null when there are none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.DocumentServices;

namespace Meltavex.Pacs.PacsViewer
{
    internal sealed class DicomFileStreamingRequestPrioritizer : Model, IStreamDicomFilePixelDataChunkRequestPrioritizer
    {
        #region Implementation Details

        #region IRequestPrioritizer Members

        public IRequest GetNextRequest( IEnumerable<IRequest> requests )
        {
            // Count() enumerates the whole sequence just to test for emptiness.
            if ( requests.Count() <= 0 )
            {
                return ( null );
            }

            return ( requests.ElementAt( 0 ) );
        }

        #endregion

        #endregion
    }
}
