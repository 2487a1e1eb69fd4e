/*
 * Treats its two points as the ends of a diameter: Center is their midpoint and Radius is half
 * their distance. The bounding square, the drawn ellipse and the stored circle graphic all derive
 * from these two values. Four handles at the right, left, bottom and top of the circle resize it
 * about a fixed center.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging {
	/// <summary>
	/// Circle annotation
	/// </summary>
	[XmlType("SerializedAnnotationCircle")]
	public class AnnotationCircle : AnnotationSpan {
		protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore) {
			if (IsValid()) {
				annotationStore.StoreCircleGraphic(new SimpleCircle {
					Center = Center,
					PointOnCircumference = new PointF(Center.X + Radius, Center.Y),
					Filled = false
				});
			}
		}

		protected override GraphicsPath ConstructDrawingPath() {
			GraphicsPath gp = new GraphicsPath();
			if (IsValid()) {
				gp.AddEllipse(GetContainingRectFImageCoords());
			}
			return gp;
		}

		protected float Radius {
			get { return (float)CalculateDistancePixels(StartPoint, EndPoint) / 2; }
		}

		protected PointF Center {
			get { return new PointF((StartPoint.X + EndPoint.X) / 2, (StartPoint.Y + EndPoint.Y) / 2); }
		}

		/// <summary>
		/// Get the bounding ROI for this graphic
		/// </summary>
		public override RectangleF GetContainingRectFImageCoords() {
			PointF center = Center;
			float radius = Radius;
			// For example, points (0, 0) and (6, 8) give center (3, 4), radius 5 and rect (-2, -1,
			// 10, 10).
			return new RectangleF(center.X - radius, center.Y - radius, 2 * radius, 2 * radius);
		}

		protected override Annotation CreateClone() {
			return new AnnotationCircle();
		}

		protected override IEnumerable<AnnotationControlPoint> CreateControlPoints() {
			yield return new AnnotationControlPoint(this)
			{
				GetPoint = () => new PointF(Center.X + Radius, Center.Y),
				MovePoint = (dx, dy) => {
					PointF c = Center;
					// Every handle rewrites both points as a horizontal diameter about the
					// unchanged center, so after any resize the points lie to the left and right
					// of it. Dragging this handle right by 2 with radius 5 gives radius 7.
					float rad = Radius + dx;
					Points[0] = new PointF(c.X + rad, c.Y);
					Points[1] = new PointF(c.X - rad, c.Y);
				}
			};
			yield return new AnnotationControlPoint(this)
			{
				GetPoint = () => new PointF(Center.X - Radius, Center.Y),
				MovePoint = (dx, dy) => {
					PointF c = Center;
					// Subtracting dx means that dragging the left handle leftward (negative dx)
					// enlarges the circle.
					float rad = Radius - dx;
					Points[0] = new PointF(c.X + rad, c.Y);
					Points[1] = new PointF(c.X - rad, c.Y);
				}
			};
			yield return new AnnotationControlPoint(this)
			{
				GetPoint = () => new PointF(Center.X, Center.Y + Radius),
				MovePoint = (dx, dy) => {
					PointF c = Center;
					float rad = Radius + dy;
					Points[0] = new PointF(c.X + rad, c.Y);
					Points[1] = new PointF(c.X - rad, c.Y);
				}
			};
			yield return new AnnotationControlPoint(this)
			{
				GetPoint = () => new PointF(Center.X, Center.Y - Radius),
				MovePoint = (dx, dy) => {
					PointF c = Center;
					float rad = Radius - dy;
					Points[0] = new PointF(c.X + rad, c.Y);
					Points[1] = new PointF(c.X - rad, c.Y);
				}
			};
		}
	}
}
