/*
 * Root of the vertex parameter classes: holds the drawing type and empty prepare and apply hooks.
 */
namespace Meltavex.PACS.Graphics
{
	public class VertexBaseParams : DisposableBase, IParamApply
	{
		protected DrawingType _drawingType;

		public virtual void PrepareForDrawing(IGraphicsProvider graphics)
		{
		}

		public virtual void ApplyParams(IParamSetter s)
		{
		}
	}
}
