using System;

namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// A Catmull-Rom spline model. It is comparable so curves can be sorted.
	/// </summary>
	public interface ISplineModel : IDrawingModel, IComparable
	{
		SplineCatmullRom<Vector3> Spline { get; }
		SortableBindingList<Bookmark> Bookmarks { get; set; }
		VesselPerimeter VesselPerimeter { get; set; }
		Vector3 GetWorldTangent( SplineLocation PathLocation );
		Vector3 GetWorldPosition( SplineLocation PathLocation );
		/// <summary>
		/// Check this once drawing has finished. An unfinished or failed curve is not valid.
		/// </summary>
		bool SplineIsValid { get; }		// use when finished drawing curve to see if it succeeded
		float CutAngle { get; set; }
		Line FindCenterline();
		event EventHandler Removing;		// raised when object is gone or doesn't work
		/// <summary>
		/// Components should not be added while this is false.
		/// </summary>
		bool ModelFinished { get; }			// if model is complete so it's ok to add components
		string Text { get; }
		/// <summary>
		/// When true the curve is not offered to cameras to follow.
		/// </summary>
		bool HideFromCamera { get; }
	}
}
