/*
 * Acts as a drag handle for an annotation: GetPoint reports its position and MovePoint applies
 * drag deltas. DragEdit and DragEnd invalidate the annotation's ROI, and they hide its text during
 * the drag when HideText is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class AnnotationControlPoint : IDraggable
    {
	    private Annotation _annotation;

		public AnnotationControlPoint(Annotation annotation, bool hideText = true)
	    {
			_annotation = annotation;
			HideText = hideText;
	    }

		public AnnotationControlPoint(Annotation annotation, IList<PointF> points, int index, bool hideText = true)
			: this(annotation, hideText)
	    {
		    // Reads and writes go through the captured list, so moves land in the annotation's own
		    // point storage.
		    GetPoint = () => points[index];
		    MovePoint = (dx, dy) =>
		    {
				var p = points[index];
			    points[index] = new PointF(p.X + dx, p.Y + dy);
		    };
	    }

		public bool HideText { get; set; }
		public Action<float, float> MovePoint { private get; set; }
		public Func<PointF> GetPoint { private get; set; }

	    public PointF Point
	    {
		    get
		    {
			    if (GetPoint != null)
			    {
					return GetPoint();					
			    }
				// Without a GetPoint delegate the handle sits at the origin.
				return new PointF();
		    }
	    }

	    public void DragEdit(float dx, float dy)
	    {
		    if (MovePoint != null)
		    {
				MovePoint(dx, dy);				
		    }
		    if (HideText)
		    {
			    _annotation.HideText = true;
		    }
		    _annotation.InvalidateRoi();
	    }

	    public void DragEnd()
	    {
			_annotation.InvalidateRoi();
		    if (HideText)
		    {
			    _annotation.HideText = false;
		    }
	    }

		public AnnotationCursor Cursor { get { return AnnotationCursor.MovePoint; } }
    }
}
