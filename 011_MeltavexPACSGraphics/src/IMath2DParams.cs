/*
 * Describes a 2D math draw over one or two images, with blending, a color map and a color
 * transform. ComputeFlags returns the EffectTechniqueMath2D mask used to select an IEffectMath2D,
 * and a nullable OverrideFlags mask sits alongside it.
 */
using System;

namespace Meltavex.PACS.Graphics {
	public interface IMath2DParams : IParamApply, IDisposable, IVertexBaseParams, IVertex3D6DParams, IVertex3DParams,
	ICloneable<IMath2DParams> {
		IRendererParams Renderer { get; }

		IBlendingParams Blending { get; }

		ITextureParams<ITexture2D> Image { get; }

		ITextureParams<ITexture2D> Image2 { get; }

		ITexture2D ColorMap { get; set; }

		Matrix ColorTransform { get; set; }

		bool DoSum { get; set; }

		bool DoSquare { get; set; }

		EffectTechniqueMath2D? OverrideFlags { get; set; }

		EffectTechniqueMath2D ComputeFlags();
	}
}
