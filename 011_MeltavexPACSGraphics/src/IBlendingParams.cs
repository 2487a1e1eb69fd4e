/*
 * Holds a blending technique and factor, matching the arguments of IParamSetter.SetBlending.
 */
using System;

namespace Meltavex.PACS.Graphics {
	public interface IBlendingParams : IParamApply, ICloneable<IBlendingParams> {
		BlendingTechnique  BlendingTechnique { get; set; }
		float              BlendFactor       { get; set; }
	}
}
