/*
 * A vertex list specialized to Vertex6 items, adding no members.
 */
namespace Meltavex.PACS.Graphics {
	public interface IVertexList6D : IVertexList<Vertex6> {
	}
}
