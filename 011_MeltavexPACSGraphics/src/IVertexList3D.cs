/*
 * A vertex list specialized to Vector3 positions, adding no members.
 */
namespace Meltavex.PACS.Graphics {
	public interface IVertexList3D : IVertexList<Vector3> {
	}
}
