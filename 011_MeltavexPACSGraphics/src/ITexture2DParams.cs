/*
 * Declares parameters for drawing a 2D texture: render state, blending, the image with its
 * settings, a color map, and vertices as Vector3 or Vertex6. ComputeFlags returns an
 * EffectTechnique2D.
 */
using System;

namespace Meltavex.PACS.Graphics {
	public interface ITexture2DParams : IParamApply, IDisposable, IVertexBaseParams, IVertex3D6DParams, IVertex3DParams,
	ICloneable<ITexture2DParams> {
		IRendererParams Renderer { get; }

		IBlendingParams Blending { get; }

		ITextureParams<ITexture2D> Image { get; }

		ITexture2D ColorMap { get; set; }

		bool UseTextureCoords { get; set; }

		EffectTechnique2D ComputeFlags();
	}
}
