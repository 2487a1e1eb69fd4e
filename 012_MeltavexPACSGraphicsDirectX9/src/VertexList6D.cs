/*
 * Vertex list fixed to Vertex6, drawn with a position and 3D texture coordinates.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace Meltavex.PACS.Graphics.DirectX9
{
    internal class VertexList6D : VertexList<Vertex6>, IVertexList6D
    {
        public VertexList6D()
            : base()
        {
        }
    }
}
