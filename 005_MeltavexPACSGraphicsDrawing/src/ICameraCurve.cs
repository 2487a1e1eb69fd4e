/*
 * Extends the camera with a spline curve, held both as an object and by Guid, plus change events.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing
{
	public interface ICameraCurve : ICamera
	{
		ISplineModel SplineCurve { get; set; }
		Guid SplineCurveId { get; set; }
		event EventHandler SplineCurveChanged;
		event EventHandler LabelChanged;
	}
}
