/*
 * Disposable internal contract for drawing datasets, picked by UID list and frame, into a renderer
 * within client, destination and image rectangles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Interfaces
{
    interface IDatasetRenderer :IDisposable
    {
        void Draw( Meltavex.Pacs.ViewerDicomImaging.IGraphicsRenderer g, Rectangle clientRect, Rectangle destRect, 
            
            Rectangle imageRect, List<string> datasetUIDs, int frame, Meltavex.Pacs.ViewerDicomImaging.FindingPartType partToDisplay );
    }

}
