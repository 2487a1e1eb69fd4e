/*
 * Circle defined by two points at the ends of a diameter: the centre is their midpoint and the
 * radius is half their distance. The same square bounds feed the ellipse drawn on screen, and the
 * centre and radius feed the circle handed to the annotation store.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Libraries.Dicom
{
    [XmlType("SerializedAnnotationCircle")]
    public class AnnotationCircle : AnnotationSpan
    {
        public AnnotationCircle()
            : base()
        {
        }

        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (IsValid())
            {
                // The store gets the centre plus a point one radius to its right: centre (5,5)
                // with radius 3 gives (8,5).
                annotationStore.StoreCircleGraphic(new SimpleCircle()
                {
                    Center = Center,
                    PointOnCircumference = new PointF(Center.X + Radius, Center.Y),
                    Filled = false
                });
            }
        }

        protected override GraphicsPath GetDrawingPath()
        {
            var path = new GraphicsPath();
            if (IsValid())
            {
                path.AddEllipse(GetContainingRectFImageCoords());
            }
            return path;
        }

        protected float Radius
        {
            get { return (float)CalculateDistancePixels(StartPoint, EndPoint) / 2f; }
        }

        protected PointF Center
        {
            get { return new PointF((StartPoint.X + EndPoint.X) / 2f, (StartPoint.Y + EndPoint.Y) / 2f); }
        }

        public override RectangleF GetContainingRectFImageCoords()
        {
            PointF center = Center;
            float radius = Radius;
            // Points (0,0) and (6,8) give centre (3,4), radius 5 and a 10x10 square at (-2,-1).
            return new RectangleF(center.X - radius, center.Y - radius, 2*radius, 2*radius);
        }

        protected override Annotation CreateClone()
        {
            return new AnnotationCircle();
        }
    }
}
