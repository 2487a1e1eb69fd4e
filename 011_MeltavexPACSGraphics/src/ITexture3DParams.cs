/*
 * Declares parameters for drawing a 3D volume texture: render state, blending, lighting, the
 * volume with its settings, and maps for color, selection, translation and clip highlighting.
 * Switches choose clip-texture, highlight, spherical and texture-coordinate use, and
 * ClippingPlanes with PlaneCount describe clipping. ComputeFlags returns an EffectTechnique3D.
 */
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

		ITexture2D SelectionMap { get; set; }

		ITexture3D TranslationMap { get; set; }

		ITexture3D ClipHighlightTexture { get; set; }

		IPanoramaParams Panorama { get; set; }

		Vector4 ArgbFactors { get; set; }

		float AlphaMultiplier { get; set; }

		int PlaneCount { get; set; }

		bool ClipTextureEdge { get; set; }

		bool UseClipTexture { get; set; }

		bool UseHighlightTexture { get; set; }

		bool UseSphericalCoord { get; set; }

		bool UseTextureCoords { get; set; }

		IEnumerable<Plane> ClippingPlanes { get; set; }

		EffectTechnique3D ComputeFlags();
	}
}
