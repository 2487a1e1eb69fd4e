/*
 * Holds a panorama toggle plus three Vector2 bounds: AzmithBounds, InclinationBounds and
 * RadiusBounds.
 */
using System;

namespace Meltavex.PACS.Graphics {
	public interface IPanoramaParams : IParamApply, ICloneable<IPanoramaParams> {
		bool DoPanorama { get; set; }
		Vector2 AzmithBounds { get; set; }
		Vector2 InclinationBounds { get; set; }
		Vector2 RadiusBounds { get; set; }
	}
}
