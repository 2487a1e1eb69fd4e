/*
 * Axis-aligned ellipse inscribed in the rectangle spanned by two points. It is drawn with
 * GraphicsPath.AddEllipse and stored as the end points of its major and minor axes, both taken
 * from the same rectangle.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;

using Meltavex.Common.DicomImaging.Interfaces;
using Meltavex.Libraries.Dicom;

namespace Meltavex.Libraries.Dicom
{
    [XmlType("SerializedAnnotationEllipse")]

    public class AnnotationEllipse : AnnotationSpan
    {
        public AnnotationEllipse()
            : base()
		{ 
        }

        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (IsValid())
            {
                var rect = RectFFromPoints(StartPoint, EndPoint);
                PointF majorAxisA, majorAxisB;
                PointF minorAxisA, minorAxisB;
                // The longer side sets the major axis, and a square falls to the else branch with
                // the vertical axis as major. Example: a rectangle at (0,0) of size 10x4 gives
                // major axis (0,2)-(10,2) and minor axis (5,0)-(5,4).
                if (rect.Width > rect.Height)
                {
                    majorAxisA = new PointF(rect.Left, rect.Top + rect.Height / 2);
                    majorAxisB = new PointF(rect.Right, rect.Top + rect.Height / 2);
                    minorAxisA = new PointF(rect.Left + rect.Width / 2, rect.Top);
                    minorAxisB = new PointF(rect.Left + rect.Width / 2, rect.Bottom);
                }
                else
                {
                    majorAxisA = new PointF(rect.Left + rect.Width / 2, rect.Top);
                    majorAxisB = new PointF(rect.Left + rect.Width / 2, rect.Bottom);
                    minorAxisA = new PointF(rect.Left, rect.Top + rect.Height / 2);
                    minorAxisB = new PointF(rect.Right, rect.Top + rect.Height / 2);
                }
                annotationStore.StoreEllipseGraphic(new SimpleEllipse
                {
                    MajorAxisA = majorAxisA,
                    MajorAxisB = majorAxisB,
                    MinorAxisA = minorAxisA,
                    MinorAxisB = minorAxisB,
                    Filled = false
                });
            }
        }

        protected override GraphicsPath GetDrawingPath()
        {
            var path = new GraphicsPath();
            if (IsValid())
            {
                path.AddEllipse(RectFFromPoints(StartPoint, EndPoint));
            }
            return path;
        }

        protected override Annotation CreateClone()
        {
            return new AnnotationEllipse();
        }
    }
}
