/*
 * Window edge or corner being dragged, numbered 1 to 8 in the order of the WMSZ codes.
 */
namespace Meltavex.Libraries.WindowsControls
{
    public enum SizingEdge : int
    {
        Left = 1,
        Right = 2,
        Top = 3,
        TopLeft = 4,
        TopRight = 5,
        Bottom = 6,
        BottomLeft = 7,
        BottomRight = 8
    }
}
