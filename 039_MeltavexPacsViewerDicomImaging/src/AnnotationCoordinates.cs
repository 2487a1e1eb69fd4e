/*
 * Marks a point with a small cross and labels it with patient coordinates computed from the
 * image's spacing, orientation and position. GetText computes the label lazily and caches it, and
 * it is recomputed after InvalidateRoi clears the flag.
 */
using System.Drawing;
using Meltavex.Common.DicomImaging.Interfaces;
using System.Xml.Serialization;

namespace Meltavex.Pacs.ViewerDicomImaging
{
	/// <summary>
	/// An annotation with a single pixel anchor
	/// </summary>
	[XmlType("SerializedAnnotationCoordinates")]
	public class AnnotationCoordinates : AnnotationAnchor, IAnnotationText
    {
        private string _coords = "";

		private bool _coordsCalculated;

		protected override void DrawPointClientCoords(IGraphicsRenderer graphics, PointF point) {
			// Each arm of the cross extends 3 client units from the point.
			graphics.DrawLine(Pen, new PointF[]{new PointF(point.X, point.Y - 3), new PointF(point.X, point.Y + 3)});
			graphics.DrawLine(Pen, new PointF[]{new PointF(point.X - 3, point.Y), new PointF(point.X + 3, point.Y)});
		}

		protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore) {
			if (AnchorValid) {
				annotationStore.StorePointGraphic(Anchor);
				annotationStore.StoreText(new SimpleText {
					Text = GetText(),
					AnchorPoint = Anchor,
					LinkAnchorPointAndText = false
				});
			}
		}

		private void CalculatePatientCoordinates() {
			// While the annotation has no point, the flag stays false and the cached text keeps
			// its prior value.
			if (!_coordsCalculated && IsValid()) {
				if (_image.HasImageOrientation) {
					// rateX × PixelSpacingX × Width reduces to Anchor.X × PixelSpacingX, the
					// offset along the row orientation vector; the Y terms do the same along the
					// column vector.
					float rateX = Anchor.X / (float)_image.Width;
					float distX = rateX * (float)(_image.PixelSpacingX * _image.Width);
					float distanceX = distX * (float)_image.OrientationX.x;
					float distanceY = distX * (float)_image.OrientationX.y;
					float distanceZ = distX * (float)_image.OrientationX.z;
					float rateY = Anchor.Y / (float)_image.Height;
					float distY = rateY * (float)(_image.PixelSpacingY * _image.Height);
					float distanceX2 = distY * (float)_image.OrientationY.x;
					float distanceY2 = distY * (float)_image.OrientationY.y;
					float distanceZ2 = distY * (float)_image.OrientationY.z;
					float distanceLeftRight = distanceX + distanceX2 + (float)_image.PatientPosition.x;
					float distanceAntPost = distanceY + distanceY2 + (float)_image.PatientPosition.y;
					float distanceSupInf = distanceZ + distanceZ2 + (float)_image.PatientPosition.z;
					// Positive values read L, P and S, and negative values read R, A and I. For
					// example, anchor (10, 20), spacing 0.5, row (1,0,0), column (0,1,0) and
					// position (-100,-100,50) give (95.0R, 90.0A, 50.0S).
					_coords = string.Format("({0}{1}, {2}{3}, {4}{5})", System.Math.Abs(distanceLeftRight).ToString("F1"), distanceLeftRight >= 0 ? "L" : "R", System.Math.Abs(distanceAntPost).ToString("F1"), distanceAntPost >= 0 ? "P" : "A", System.Math.Abs(distanceSupInf).ToString("F1"), distanceSupInf >= 0 ? "S" : "I");
				} else {
					_coords = "N/A";
				}
				_coordsCalculated = true;
			}
		}

		internal override void InvalidateRoi() {
			base.InvalidateRoi();
			// Clearing the flag after base invalidation makes the next GetText recompute from the
			// current anchor.
			_coordsCalculated = false;
		}

		protected override Annotation CreateClone() {
			// The clone carries over the cached text together with its flag.
			return new AnnotationCoordinates {
				_coords = _coords,
				_coordsCalculated = _coordsCalculated
			};
		}

        public override string GetText()
        {
            if (!_coordsCalculated)
			{
			    CalculatePatientCoordinates();
			}
		    return _coords;
        }
	}
}
