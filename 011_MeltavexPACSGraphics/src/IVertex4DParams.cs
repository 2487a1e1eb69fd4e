/*
 * Holds a list of 4D vertices, set from a sequence of Vector4.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics {
	public interface IVertex4DParams : IVertexBaseParams {
		IVertexList4D Vertices4D { get; set; }

		void SetVertices4D(IEnumerable<Vector4> vertices);
	}
}
