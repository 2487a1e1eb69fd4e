/*
 * Keeps a caller-supplied Vertex6 sequence and turns it into a vertex list on the first
 * PrepareForDrawing, registering the list for disposal. Its SetVertices3D overload shares the
 * drawing type with the base class's Vector3 overload.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics
{
	public class Vertex3D6DParams : Vertex3DParams, IVertex3D6DParams, IVertex3DParams, IVertexBaseParams, IParamApply, System.IDisposable
	{
		protected IEnumerable<Vertex6> _vertices6D;

		private IVertexList6D _vertexList6D;

		public IVertexList6D Vertices6D
		{
			get
			{
				return this._vertexList6D;
			}
			set
			{
				this._vertexList6D = value;
			}
		}

		public void SetVertices3D(IEnumerable<Vertex6> vertices, DrawingType drawingType)
		{
			this._vertices6D = vertices;
			this._drawingType = drawingType;
		}

		public override void PrepareForDrawing(IGraphicsProvider graphics)
		{
			base.PrepareForDrawing(graphics);
			// Builds only once: a later SetVertices3D has no effect on an existing list.
			if (this.Vertices6D == null && this._vertices6D != null)
			{
				this.Vertices6D = graphics.CreateVertexList6D(this._drawingType);
				this.Vertices6D.AddVertices(this._vertices6D);
				base.TrackDisposable(this.Vertices6D);
			}
		}
	}
}
