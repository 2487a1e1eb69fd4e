using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics {
	/// <summary>
	/// Vertices held by the graphics back end for drawing.
	/// </summary>
	public interface IVertexList<T> : IDisposable {
		void AddVertex(T vertex);

		void AddVertices(IEnumerable<T> vertices);

		List<T> GetVertices();
	}
}
