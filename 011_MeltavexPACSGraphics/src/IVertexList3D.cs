using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics {
	/// <summary>
	/// Vertices held by the graphics back end for drawing.
	/// </summary>
	public interface IVertexList3D : IDisposable {
		void AddVertex(Vector3 vertex);

		void AddVertices(IEnumerable<Vector3> vertices);

		List<Vector3> GetVertices();
	}
}
