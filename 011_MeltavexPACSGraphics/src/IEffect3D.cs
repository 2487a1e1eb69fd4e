/*
 * Draws using 3D texture settings; obtained from IDriverRenderer.GetEffect3D.
 */
namespace Meltavex.PACS.Graphics {
	public interface IEffect3D {
		void Draw(ITexture3DParams settings);
	}
}
