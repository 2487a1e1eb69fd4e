/*
 * A vertex list specialized to Vector4 values, adding no members.
 */
namespace Meltavex.PACS.Graphics {
	public interface IVertexList4D : IVertexList<Vector4> {
	}
}
