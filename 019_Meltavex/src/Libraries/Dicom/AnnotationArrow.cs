/*
 * Draws a two-point arrow: a shaft from StartPoint to EndPoint plus two head strokes at EndPoint.
 * The strokes are built as one GraphicsPath, which serves drawing, bounds and storage alike.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;
using Meltavex.Libraries.Dicom;

namespace Meltavex.Libraries.Dicom
{
    [XmlType("SerializedAnnotationArrow")]
    public class AnnotationArrow : AnnotationSpan
    {
        public AnnotationArrow()
            : base()
        {
        }

        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (IsValid())
            {
                annotationStore.StorePath(GetDrawingPath(), false);
            }
        }

        protected override GraphicsPath GetDrawingPath()
        {
            var path = new GraphicsPath();
            if (IsValid())
            {
                path.AddLine(StartPoint, EndPoint);

                // Head size scales with the shaft: a 100-pixel shaft gives a tip length of 20.
                var tipLength = (float)CalculateDistancePixels(StartPoint, EndPoint) / 5f;
                var tipAngleRadians = Math.Atan2(EndPoint.Y - StartPoint.Y, EndPoint.X - StartPoint.X);
                var tipTransform = new Matrix();
                tipTransform.Translate(EndPoint.X, EndPoint.Y);
                // Rotating the local frame to the shaft direction makes local -x point back along
                // the shaft, so (-t, t) and (-t, -t) land behind the tip on either side and form a
                // 90-degree head.
                tipTransform.Rotate((float)(((tipAngleRadians * 180) / (Math.PI))));
                var point1 = TransformPoint(new PointF(-tipLength, tipLength), tipTransform);
                var point2 = TransformPoint(new PointF(-tipLength, -tipLength), tipTransform);

                // Separate figures keep each head stroke from joining the end of the previous
                // line.
                path.StartFigure();
                path.AddLine(EndPoint, point1);
                path.StartFigure();
                path.AddLine(EndPoint, point2);
            }
            return path;
        }

        public override RectangleF GetContainingRectFImageCoords()
        {
            // With fewer than two points no head can be built, so the bounds come from the base
            // class.
            if (Points.Count < 2)
            {
                return base.GetContainingRectFImageCoords();
            }
            return GetDrawingPath().GetBounds();
        }

        protected override Annotation CreateClone()
        {
            return new AnnotationArrow();
        }
    }
}
