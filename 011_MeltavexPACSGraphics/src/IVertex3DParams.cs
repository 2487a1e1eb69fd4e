/*
 * Holds a list of 3D vertices, set from points together with a drawing type.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics {
	public interface IVertex3DParams : IVertexBaseParams {
		IVertexList3D Vertices3D { get; set; }

		void SetVertices3D(IEnumerable<Vector3> vertices, DrawingType drawingType);
	}
}
