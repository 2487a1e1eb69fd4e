/*
 * Stores Vector4 vertices, always drawn as dots, and builds their vertex list through the graphics
 * provider on PrepareForDrawing, tracking it for disposal.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics
{
	public class Vertex4DParams : VertexBaseParams, IVertex4DParams, IVertexBaseParams, IParamApply, System.IDisposable
	{
		protected IEnumerable<Vector4> _vertices4D;

		private IVertexList4D _vertexList4D;

		public IVertexList4D Vertices4D
		{
			get
			{
				return this._vertexList4D;
			}
			set
			{
				this._vertexList4D = value;
			}
		}

		public void SetVertices4D(IEnumerable<Vector4> vertices)
		{
			this._vertices4D = vertices;
			this._drawingType = DrawingType.Dots;
		}

		public override void PrepareForDrawing(IGraphicsProvider graphics)
		{
			base.PrepareForDrawing(graphics);
			// The list is created once, and only when none exists and vertices were given.
			if (this.Vertices4D == null && this._vertices4D != null)
			{
				this.Vertices4D = graphics.CreateVertexList4D(this._drawingType);
				this.Vertices4D.AddVertices(this._vertices4D);
				base.TrackDisposable(this.Vertices4D);
			}
		}
	}
}
