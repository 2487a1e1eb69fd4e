/*
 * Adds a settable position along the camera's spline, with a change event.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing
{
	public interface ICameraCurveLocation : ICameraCurve
	{
		SplineLocation SplineLocation { get; set; }

		event EventHandler SplineLocationChanged;
	}
}
