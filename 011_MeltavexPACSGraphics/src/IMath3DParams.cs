/*
 * Three-dimensional counterpart of IMath2DParams over two volumes that adds a TranslationMap
 * volume. Its ComputeFlags returns EffectTechniqueMath3D, the only math mask with TranslationMap,
 * TextureCoord and ParameterizedFilter bits.
 */
using System;

namespace Meltavex.PACS.Graphics {
	public interface IMath3DParams : IParamApply, IDisposable, IVertexBaseParams, IVertex3D6DParams, IVertex3DParams,
	ICloneable<IMath3DParams> {
		IRendererParams Renderer { get; }

		IBlendingParams Blending { get; }

		ITextureParams<ITexture3D> Volume { get; }

		ITextureParams<ITexture3D> Volume2 { get; }

		ITexture2D ColorMap { get; set; }

		Matrix ColorTransform { get; set; }

		bool DoSum { get; set; }

		bool DoSquare { get; set; }

		ITexture3D TranslationMap { get; set; }

		EffectTechniqueMath3D? OverrideFlags { get; set; }

		EffectTechniqueMath3D ComputeFlags();
	}
}
