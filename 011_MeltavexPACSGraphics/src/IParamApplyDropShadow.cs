/*
 * Writes drop shadow settings into an IParamSetter, given the current Viewport.
 */
namespace Meltavex.PACS.Graphics {
	public interface IParamApplyDropShadow {
		void ApplyDropShadow(IParamSetter s, Viewport viewport);
	}
}
