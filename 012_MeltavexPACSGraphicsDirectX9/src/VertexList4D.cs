/*
 * A vertex list of Vector4 elements exposed as IVertexList4D.
 */
namespace Meltavex.PACS.Graphics.DirectX9
{
	internal class VertexList4D : VertexList<Vector4>, IVertexList4D
	{
	}
}
