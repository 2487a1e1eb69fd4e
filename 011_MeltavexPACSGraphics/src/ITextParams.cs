/*
 * Declares text-drawing parameters: an image, a color, 3D vertices, render state and drop shadow.
 * TrackDisposable ties other resources to the params' lifetime.
 */
using System;

namespace Meltavex.PACS.Graphics {
	public interface ITextParams : IParamApply, IDisposable, IVertex3DParams, IVertexBaseParams, IParamApplyDropShadow,
	ICloneable<ITextParams> {
		IRendererParams Renderer { get; }

		IShadowParams DropShadow { get; }

		ITexture2D Image { get; set; }

		PixelValue Color { get; set; }

		/// <summary>
		/// Disposes d together with these params.
		/// </summary>
		void TrackDisposable(IDisposable d);
	}
}
