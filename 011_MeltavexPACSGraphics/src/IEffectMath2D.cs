/*
 * Draws 2D math passes; obtained from IDriverRenderer.GetEffectMath2D.
 */
namespace Meltavex.PACS.Graphics {
	public interface IEffectMath2D {
		void Draw(IMath2DParams settings);
	}
}
