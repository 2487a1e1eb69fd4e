/*
 * The base vertex parameter interface: a preparation step that is handed the graphics provider.
 */
namespace Meltavex.PACS.Graphics {
	public interface IVertexBaseParams {
		void PrepareForDrawing(IGraphicsProvider graphics);
	}
}
