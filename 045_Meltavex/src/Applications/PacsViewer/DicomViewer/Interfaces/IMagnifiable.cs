/*
 * Magnify mode toggle plus a refresh call that takes the cursor position.
 */
using System.Drawing;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Interfaces
{
    public interface IMagnifiable
    {
        bool MagnifyMode { get; set; }
        void RefreshMagnifyImage(Point cursorPosition);
    }
}
