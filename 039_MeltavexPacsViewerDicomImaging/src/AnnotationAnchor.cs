/*
 * Models an annotation defined by one point: the first entry of Points is the anchor, and
 * geometry, drawing, hit testing and ROI calls all read it through Anchor. Subclasses only supply
 * how to draw the point, which DrawGraphic has already transformed into client coordinates.
 */
using System.Drawing;
using System.Xml.Serialization;

namespace Meltavex.Pacs.ViewerDicomImaging {
	/// <summary>
	/// An annotation with a single pixel anchor
	/// </summary>
	public abstract class AnnotationAnchor : Annotation {
		protected abstract void DrawPointClientCoords(IGraphicsRenderer graphics, PointF point);

		/// <summary>
		/// The anchor point
		/// </summary>
		[XmlElement("anchorPt")]
		public PointF Anchor {
			get {
				// With no points yet this yields PointF.Empty instead of indexing an empty list.
				return AnchorValid ? Points[0] : PointF.Empty;
			}
			set {
				// The first assignment appends the point and later ones overwrite it, so this
				// setter never grows the list past one entry.
				if (Points.Count < 1)
					Points.Add(value);
				else
					Points[0] = value;
			}
		}

		/// <summary>
		/// If the anchor point has been chosen
		/// </summary>
		[XmlElement("anchorPtValid")]
		public bool AnchorValid {
			get {
				return Points.Count > 0;
			}
			set {
				// Setting this only marks the annotation complete; validity itself is derived from
				// Points.Count.
				this.Complete = value;
			}
		}

		public override bool IsValid() {
			return Points.Count > 0;
		}

		protected override int GetMaxPoints() {
			return 1;
		}

		public override RectangleF GetContainingRectFImageCoords() {
			// A one-pixel square centered on the anchor. For example, anchor (10, 20) gives a rect
			// at (9.5, 19.5) sized 1 by 1.
			return new RectangleF(new PointF(Anchor.X - .5f, Anchor.Y - .5f), new SizeF(1, 1));
		}

		protected override void DrawGraphic(IGraphicsRenderer graphics, System.Drawing.Drawing2D.Matrix imageToClientMatrix) {
			if (IsValid()) {
				DrawPointClientCoords(graphics, TransformPoint(Anchor, imageToClientMatrix));
			}
		}

		public override ROICalculation GetROICalculation(ImageDicomFileDocumentViewModel image, int frameNumber) {
			return ROICalculation.Compute(Anchor, image, frameNumber);
		}

		public override ROICalculation GetROICalculationForFlow(ImageDicomFileDocumentViewModel image, int frameNumber) {
			return ROICalculation.ComputeForFlow(Anchor, image, frameNumber);
		}

		[XmlElement("roiValue", IsNullable = false)]
		public string RoiValue {
			get {
				// Null when nothing has been calculated, which with IsNullable false makes the
				// serializer omit the element.
				return ROICalculation.Calculated ? ROICalculation.Average.ToString() : null;
			}
			set {
				ROICalculation.Average = float.Parse(value);
			}
		}

		protected override bool HitTestGraphic(float x, float y, float radius, out IDraggable annotationHit) {
			float dx = Anchor.X - x;
			float dy = Anchor.Y - y;
			// A hit needs the Euclidean distance to be strictly below radius.
			if ((float)System.Math.Sqrt(dx * dx + dy * dy) < radius) {
				annotationHit = this;
				return true;
			}
			annotationHit = null;
			return false;
		}
	}
}
