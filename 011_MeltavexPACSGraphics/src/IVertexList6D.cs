using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics {
	/// <summary>
	/// Vertices held by the graphics back end for drawing.
	/// </summary>
	public interface IVertexList6D : IDisposable {
		void AddVertex(Vertex6 vertex);

		void AddVertices(IEnumerable<Vertex6> vertices);
	}
}
