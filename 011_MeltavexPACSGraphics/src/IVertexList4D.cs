using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics {
	/// <summary>
	/// Vertices held by the graphics back end for drawing.
	/// </summary>
	public interface IVertexList4D : IDisposable {
		void AddVertex(Vector4 vertex);

		void AddVertices(IEnumerable<Vector4> vertices);
	}
}
