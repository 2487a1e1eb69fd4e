/*
 * ApplyParams variant that also receives a suffix string with the IParamSetter.
 */
namespace Meltavex.PACS.Graphics {
	public interface IParamApplyWithSuffix {
		void ApplyParams(IParamSetter s, string suffix);
	}
}
