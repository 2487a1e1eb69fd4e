/*
 * Draws text from ITextParams; obtained from IDriverRenderer.GetEffectText.
 */
namespace Meltavex.PACS.Graphics {
	public interface IEffectText {
		void Draw(ITextParams settings);
	}
}
