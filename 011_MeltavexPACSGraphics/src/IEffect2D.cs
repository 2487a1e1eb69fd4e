/*
 * Draws using 2D texture settings; obtained from IDriverRenderer.GetEffect2D.
 */
namespace Meltavex.PACS.Graphics {
	public interface IEffect2D {
		void Draw(ITexture2DParams settings);
	}
}
