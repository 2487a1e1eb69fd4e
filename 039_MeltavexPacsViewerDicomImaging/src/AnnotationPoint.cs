/*
 * Marks a single point on the image: the anchor is drawn as a point with the annotation's brush,
 * and it is stored as a point graphic only when the anchor is valid. A clone starts as a new,
 * separate instance.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using Meltavex.Common.DicomImaging;
    using Meltavex.Common.DicomImaging.Interfaces;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Xml.Serialization;

    [XmlType("SerializedAnnotationPoint")]
    public class AnnotationPoint : AnnotationAnchor
    {
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (AnchorValid)
                annotationStore.StorePointGraphic(Anchor);
        }

        protected override void DrawPointClientCoords(IGraphicsRenderer graphics, PointF point)
        {
            graphics.DrawPoint(Brush, point);
        }

        protected override Annotation CreateClone()
        {
            return new AnnotationPoint();
        }
    }
}
