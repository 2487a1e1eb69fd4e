/*
 * Contract for elements drawn into an image renderer, given destination and image rectangles, a
 * UID, part type and size.
 */
using System.Drawing;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    interface IDrawableSRElement
    {
        void Draw(IGraphicsRenderer g, Rectangle destRect, Rectangle imageRect, string uid, FindingPartType partToDisplay, int size);
    }
}
