using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;
using System.Linq;

namespace Meltavex.Pacs.ViewerDicomImaging {
	/// <summary>
	/// An annotation of line pairs whose angles to each other are measured
	/// </summary>
	[XmlType("SerializedAnnotationCobbAngle")]
	public class AnnotationCobbAngle : AnnotationPath, IAnnotationText {
		/// <summary>
		/// Points removed by Undo, most recent last, so Redo can put them back in reverse order.
		/// </summary>
		private List<PointF> _undoPoints = new List<PointF>();

		protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore) {
			if (IsFinished()) {
				// Save the shape
				annotationStore.StorePath(GetDrawingPath(), false);

				// Save any angle measurements
				foreach (AnnotationLabel lab in GetLabels()) {
					annotationStore.StoreText(new SimpleText {
						Text = lab.Text,
						AnchorPoint = lab.Position,
						LinkAnchorPointAndText = false
					});
				}
			}
		}

		public override RectangleF GetContainingRectFImageCoords() {
			return GetDrawingPath().GetBounds();
		}

		protected override int GetMaxPoints() {
			// Caps a finished shape at 25 lines.
			return 50;
		}

		public override bool IsValid() {
			// At least two lines are needed before an angle exists.
			return Points.Count >= 4;
		}

		public override bool IsFinished() {
			return Complete || Points.Count >= GetMaxPoints();
		}

		[XmlIgnore]
		private int LineCount {
			// An unfinished trailing point is not counted as a line.
			get { return Points.Count / 2; }
		}

		private PointF LineMidpoint(int line) {
			return Midpoint(Points[line * 2], Points[line * 2 + 1]);
		}

		private void CleanupPoints() {
			// Drops a half-drawn line so undo and redo always move whole lines.
			if (Points.Count % 2 == 1) {
				Points.RemoveAt(Points.Count - 1);
			}
		}

		public override bool CanUndo() {
			// Undo is offered from one full line, even though IsValid needs two.
			return Points.Count >= 2;
		}

		public override bool CanRedo() {
			return _undoPoints.Count >= 2;
		}

		private bool MovePoints(IList<PointF> src, IList<PointF> dst, int count) {
			if (src.Count < count)
				return false;
			// Move count points from the src to the dst
			for (int i = 0; i < count; i++) {
				// Takes from the tail, so moving back and forth restores the original order.
				dst.Add(src[src.Count - 1]);
				src.RemoveAt(src.Count - 1);
			}
			return true;
		}

		public override bool Undo() {
			CleanupPoints();
			// Remove last two points
			bool ret = MovePoints(Points, _undoPoints, 2);

			// We need to recalculate all of the edit handle locations
			InvalidateControlPoints();

			// We text has to be recalculated
			ResetLabels();

			return ret;
		}

		public override bool Redo() {
			CleanupPoints();
			// Restore two points
			bool ret = MovePoints(_undoPoints, Points, 2);

			// We need to recalculate all of the edit handle locations
			InvalidateControlPoints();

			// We text has to be recalculated
			ResetLabels();

			return ret;
		}

		protected override GraphicsPath ConstructDrawingPath() {
			GraphicsPath gp = new GraphicsPath();

			// Add all of the lines the user specified
			for (int i = 0; i < Points.Count - 1; i += 2) {
				gp.StartFigure();
				gp.AddLine(Points[i], Points[i + 1]);
			}

			// Special case for only having one line... We need to draw an extra line perpendicular to the given line, to form a cross
			if (LineCount == 1) {
				gp.StartFigure();
				PointF midpoint = LineMidpoint(0);
				double rad = GetAnglePiMax(Points[0], Points[1], null);
				double crossRad = CalculateDistancePixels(Points[0], Points[1]) / 10;
				float dx = -(float)(crossRad * System.Math.Sin(rad));
				float dy = (float)(crossRad * System.Math.Cos(rad));
				gp.AddLine(new PointF(midpoint.X + dx, midpoint.Y + dy), new PointF(midpoint.X - dx, midpoint.Y - dy));
			}

			// Add all of the lines connecting the midpoints of the angle lines, along the way forming the angles the user cares aboute
			for (int i = 1; i < LineCount; i++) {
				gp.StartFigure();
				gp.AddLine(LineMidpoint(i - 1), LineMidpoint(i));
			}
			return gp;
		}

		/// <summary>
		/// Produce a label for the angle which was formed by two lines
		/// </summary>
		private AnnotationLabel ComputeLabel(int linea, int lineb) {
			PointF la = LineMidpoint(linea);
			PointF lb = LineMidpoint(lineb);
			PointF lm = Midpoint(la, lb);
			// Get the point the two lines, whose lineal distance has been measured from, cross
			PointF crossing = GetCrossing(Points[2 * linea], Points[2 * linea + 1], Points[2 * lineb], Points[2 * lineb + 1]);
			// Get the angle from the crossing point to each of the two measured points, making sure we use the shorter arc length to get there
			double raa = GetAnglePiMax(crossing, la, _image);
			double rab = GetAnglePiMax(crossing, lb, _image) - raa;
			// Wraps the difference into -pi..pi so the shorter arc is used; e.g. 350 degrees
			// becomes -10, shown as 10.0.
			if (rab > System.Math.PI) {
				rab -= 2 * System.Math.PI;
			}
			if (rab < -System.Math.PI) {
				rab += 2 * System.Math.PI;
			}
			// get the angle the label must be in
			double rx = raa + rab / 2;
			AnnotationLabel ret = new AnnotationLabel(string.Format("{0:F1} º", Math.Round(Math.Abs(ToDegrees(rab)), 1)), lm);
			ret.Pad = 20;
			ret.SetAnchorByAngle(rx);
			return ret;
		}

		protected override List<AnnotationLabel> CreateLabels() {
			// Compute the label for each angle formed
			List<AnnotationLabel> labels = new List<AnnotationLabel>();
			for (int i = 1; i < LineCount; i++) {
				labels.Add(ComputeLabel(i - 1, i));
			}
			return labels;
		}

		public override void AddPoint(PointF newPt) {
			// We're about to add in a new point, so we want to make it so you can't redo the things you just undid, so clear the certain-to-be-wrong undo/redo stack
			base.AddPoint(newPt);
			// A new point starts a new branch, so stale undone points must not be redoable.
			_undoPoints.Clear();
		}

		public override void DragPoint(PointF newPt) {
			// An empty or odd count means a line is open: add its end point; otherwise move the
			// end of the last line.
			if (Points.Count == 0 || Points.Count % 2 == 1) {
				AddPoint(newPt);
			} else {
				Points[Points.Count - 1] = newPt;
			}
		}

		public override void LastPoint(PointF newPt) {
			if (Points.Count == 0 || Points.Count % 2 == 1) {
				AddPoint(newPt);
			} else {
				Points[Points.Count - 1] = newPt;
			}
		}

		protected override Annotation CreateClone() {
			return new AnnotationCobbAngle();
		}

		protected override IEnumerable<AnnotationControlPoint> CreateControlPoints() {
			for (int i = 0; i < Points.Count; i++) {
				yield return new AnnotationControlPoint(this, Points, i, false);
			}
		}
	}
}
