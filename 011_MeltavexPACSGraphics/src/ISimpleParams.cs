/*
 * Declares parameters for plain colored 3D vertex drawing, with render state and drop shadow.
 */
using System;

namespace Meltavex.PACS.Graphics {
	public interface ISimpleParams : IParamApply, IDisposable, IVertex3DParams, IVertexBaseParams, IParamApplyDropShadow,
	ICloneable<ISimpleParams> {
		IRendererParams Renderer { get; }

		IShadowParams DropShadow { get; }

		PixelValue Color { get; set; }
	}
}
