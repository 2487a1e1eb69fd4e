/*
 * Internal set of graphic shapes; NotDefined is zero and the default value.
 */
namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    internal enum GraphicType
    {
        NotDefined,
        Point,
        Multipoint,
        Polyline,
        Circle,
        Ellipse,
        TriangleAroundCenter,
        SquareAroundCenter
    }
}
