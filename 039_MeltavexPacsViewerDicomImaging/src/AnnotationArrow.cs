using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging {
	/// <summary>
	/// An annotation which is a single line segment and an arrow at one end
	/// </summary>
	[XmlType("SerializedAnnotationArrow")]
	public class AnnotationArrow : AnnotationSpan {

		/// <summary>
		/// Static, so it switches drawing direction for every arrow at once.
		/// </summary>
		public static bool DrawHeadToTail = false;

		protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore) {
			if (IsValid()) {
				annotationStore.StorePath(GetDrawingPath(), false);
			}
		}

		protected override GraphicsPath ConstructDrawingPath() {
			GraphicsPath gp = new GraphicsPath();
			if (IsValid()) {
				gp.AddLine(StartPoint, EndPoint);

				// The head barbs scale with the shaft: a 50-pixel arrow gets barbs offset 10
				// pixels each way.
				float arrowSize = (float)CalculateDistancePixels(StartPoint, EndPoint) / 5.0f;

				double angle = System.Math.Atan2(EndPoint.Y - StartPoint.Y, EndPoint.X - StartPoint.X);
				Matrix rotMat = new Matrix();

				// Translate then rotate, so the barb offsets are expressed in a frame whose x axis
				// runs along the shaft and whose origin is the tip.
				rotMat.Translate(EndPoint.X, EndPoint.Y);
				rotMat.Rotate((float)(angle * 180.0f / System.Math.PI));
				PointF arrow1 = TransformPoint(new PointF(-arrowSize, arrowSize), rotMat);
				PointF arrow2 = TransformPoint(new PointF(-arrowSize, -arrowSize), rotMat);
				// Separate figures keep each barb from joining the previous line into one
				// polyline.
				gp.StartFigure();
				gp.AddLine(EndPoint, arrow1);
				gp.StartFigure();
				gp.AddLine(EndPoint, arrow2);
			}
			return gp;
		}

		public override RectangleF GetContainingRectFImageCoords() {
			// if less than 2 points, such as when drawing a path, return a point which is the size of the pen, which will always fit within the ROI
			return Points.Count < 2 ? base.GetContainingRectFImageCoords() : GetDrawingPath().GetBounds();
		}

		protected override Annotation CreateClone() {
			return new AnnotationArrow();
		}

		protected override IEnumerable<AnnotationControlPoint> CreateControlPoints() {
			for (int i = 0; i < Points.Count; i++) {
				yield return new AnnotationControlPoint(this, Points, i, false);
			}
		}

		public override void DragPoint(PointF newPt) {
			if (DrawHeadToTail) {
				// When drawing backwards the fixed first click becomes the tip, so the end is
				// copied from the start before the start moves.
				if (!EndPtValid)
					EndPoint = StartPoint;
				StartPoint = newPt;
			} else {
				EndPoint = newPt;
			}
		}

		public override void LastPoint(PointF newPt) {
			if (DrawHeadToTail)
				StartPoint = newPt;
			else
				EndPoint = newPt;
		}
	}
}
