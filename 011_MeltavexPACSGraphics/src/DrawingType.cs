/*
 * Lists the primitive kinds for vertex lists; the triangle tests use TriangleList.
 */
namespace Meltavex.PACS.Graphics
{
    public enum DrawingType
    {
        None = 0,
        LineList = 1,
        LineStrip = 2,
        TriangleList = 3,
        TriangleStrip = 4,
        TriangleFan = 5,
        Dots = 6,
    }
}
