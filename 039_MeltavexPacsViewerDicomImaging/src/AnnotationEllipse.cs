/*
 * Ellipse annotation fitted to the rectangle spanned by its start and end points. That rectangle
 * is drawn as the outline path and saved as a graphic defined by two axis segments through its
 * centre.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging {
    [XmlType("SerializedAnnotationEllipse")]
    public class AnnotationEllipse : AnnotationSpan {
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore) {
            if (IsValid()) {
                RectangleF rect = RectFFromPoints(StartPoint, EndPoint);
                PointF majorAxisA, majorAxisB, minorAxisA, minorAxisB;
                // The longer side becomes the major axis, and a square takes the vertical branch:
                // rectangle (0, 0, 40, 20) gives a major axis from (0, 10) to (40, 10) and a minor
                // axis from (20, 0) to (20, 20).
                if (rect.Width > rect.Height) {
                    majorAxisA = new PointF(rect.Left, rect.Top + rect.Height / 2);
                    majorAxisB = new PointF(rect.Right, rect.Top + rect.Height / 2);
                    minorAxisA = new PointF(rect.Left + rect.Width / 2, rect.Top);
                    minorAxisB = new PointF(rect.Left + rect.Width / 2, rect.Bottom);
                } else {
                    majorAxisA = new PointF(rect.Left + rect.Width / 2, rect.Top);
                    majorAxisB = new PointF(rect.Left + rect.Width / 2, rect.Bottom);
                    minorAxisA = new PointF(rect.Left, rect.Top + rect.Height / 2);
                    minorAxisB = new PointF(rect.Right, rect.Top + rect.Height / 2);
                }
                annotationStore.StoreEllipseGraphic(new SimpleEllipse() { MajorAxisA = majorAxisA, MajorAxisB = majorAxisB, MinorAxisA = minorAxisA, MinorAxisB = minorAxisB, Filled = false });
            }
        }
        protected override GraphicsPath ConstructDrawingPath() {
            GraphicsPath gPath = new GraphicsPath();
            // An invalid span yields an empty path, which DrawGraphic skips because it has no
            // points.
            if (IsValid()) {
                gPath.AddEllipse(RectFFromPoints(StartPoint, EndPoint));
            }
            return gPath;
        }

        protected override Annotation CreateClone() {
            return new AnnotationEllipse();
        }
    }
}
