using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// The geometry of a thick line as ThickLine builds it: a triangle list covering the segments,
	/// joins and caps.
	/// </summary>
	public class LineParts
	{
		private readonly List<Vector3> _triangles = new List<Vector3>();

		/// <summary>
		/// Three vertices per triangle, for DrawingType.TriangleList.
		/// </summary>
		public List<Vector3> Triangles
		{
			get { return _triangles; }
		}
	}
}
