/*
 * Contract for objects that write their settings into an IParamSetter.
 */
namespace Meltavex.PACS.Graphics {
	public interface IParamApply {
		void ApplyParams(IParamSetter s);
	}
}
