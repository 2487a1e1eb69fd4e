/*
 * Draws dots from IDotParams; obtained from IDriverRenderer.GetEffectDots.
 */
namespace Meltavex.PACS.Graphics {
	public interface IEffectDots {
		void Draw(IDotParams settings);
	}
}
