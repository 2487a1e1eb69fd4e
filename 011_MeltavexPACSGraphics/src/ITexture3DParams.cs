using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics {
	public interface ITexture3DParams : IParamApply, IDisposable, IVertexBaseParams, IVertex3D6DParams, IVertex3DParams,
	ICloneable<ITexture3DParams> {
		IRendererParams Renderer { get; }

		IBlendingParams Blending { get; }

		ITextureParams<ITexture3D> Volume { get; }

		ILightingParams Lighting { get; }

		ITexture2D ColorMap { get; set; }

		IEnumerable<Plane> ClippingPlanes { get; set; }

		EffectTechnique3D ComputeFlags();
	}
}
