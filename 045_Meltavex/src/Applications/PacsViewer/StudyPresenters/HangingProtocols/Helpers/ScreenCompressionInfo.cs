/*
 * Mutable value-type struct pairing a display monitor with a compression ratio and its
 * uncompressed and compressed client rectangles.
 */
using System.Drawing;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer.StudyPresenters.HangingProtocols.Helpers
{
    public struct ScreenCompressionInfo
    {
        public DisplayMonitor Screen;
        public float CompressionRatio;
        public RectangleF UncompressedClientCoords;
        public RectangleF CompressedClientCoords;
    }
}
