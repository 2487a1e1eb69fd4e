/*
 * Holds per-view zoom, highlight threshold, previous client rectangle and scale visibility; the
 * zoom and threshold getters take a caller-supplied default.
 */
using System.Drawing;

namespace Meltavex.Libraries.Dicom
{
    public interface IImageViewSettingsProvider
    {
        ZoomProperties GetZoom(ZoomProperties defaultZoom);

        void SetZoom(ZoomProperties newZoom);

        int? GetHighlightThreshold(int? defaultThreshold);

        void SetHighlightThreshold(int? threshold);

        Rectangle OldClientRectangle { get; set; }

        bool ShowScale { get; set; }
    }
}
