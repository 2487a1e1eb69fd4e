/*
 * Internal contract exposing a spatial position and a spatial scale, both as float rectangles.
 */
using System.Drawing;

namespace Meltavex.Applications.PacsViewer.StudyPresenters.HangingProtocols.Interfaces
{
    internal interface ISpatiallyPositionable
    {
        RectangleF SpatialPosition { get; set; }

        RectangleF SpatialScale { get; set; }
    }
}
