/*
 * Describes a dot draw for IEffectDots: renderer state, drop shadow, image and color. It writes
 * itself and its drop shadow through IParamSetter.
 */
using System;

namespace Meltavex.PACS.Graphics {
	public interface IDotParams : IParamApply, IDisposable,
	IVertex4DParams, IVertexBaseParams, IParamApplyDropShadow,
	ICloneable<IDotParams> {
		IRendererParams Renderer    { get; }

		IShadowParams   DropShadow  { get; }

		ITexture2D Image            { get; set; }

		PixelValue          Color   { get; set; }

		/// <summary>
		/// Disposes d together with these params.
		/// </summary>
		void TrackDisposable(IDisposable d);
	}
}
