/*
 * Adds Vertex6 vertices to the 3D vertex parameters, set together with a drawing type.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics {
	public interface IVertex3D6DParams : IVertex3DParams {
		IVertexList6D Vertices6D { get; set; }

		void SetVertices3D(IEnumerable<Vertex6> vertices, DrawingType drawingType);
	}
}
