/*
 * Stores Vector3 vertices and a drawing type, then on PrepareForDrawing builds a vertex list from
 * them through the graphics provider and tracks it for disposal.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics
{
	public class Vertex3DParams : VertexBaseParams, IVertex3DParams, IVertexBaseParams, IParamApply, System.IDisposable
	{
		protected IEnumerable<Vector3> _vertices3D;

		private IVertexList3D _vertexList3D;

		public IVertexList3D Vertices3D
		{
			get
			{
				return this._vertexList3D;
			}
			set
			{
				this._vertexList3D = value;
			}
		}

		public void SetVertices3D(IEnumerable<Vector3> vertices, DrawingType drawingType)
		{
			this._vertices3D = vertices;
			this._drawingType = drawingType;
		}

		public override void PrepareForDrawing(IGraphicsProvider graphics)
		{
			base.PrepareForDrawing(graphics);
			// Skipped when a list already exists or no vertices were set, so newer vertices are
			// ignored until Vertices3D is set to null.
			if (this.Vertices3D == null && this._vertices3D != null)
			{
				this.Vertices3D = graphics.CreateVertexList3D(this._drawingType);
				this.Vertices3D.AddVertices(this._vertices3D);
				base.TrackDisposable(this.Vertices3D);
			}
		}
	}
}
