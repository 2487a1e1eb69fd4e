/*
 * Axis-aligned rectangle spanning two stored corner points; it is drawn and stored only when valid
 * and offers four control points, two of them the other corners derived from the stored pair.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using Meltavex.Common.DicomImaging;
    using Meltavex.Common.DicomImaging.Interfaces;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Xml.Serialization;

    [XmlType("SerializedAnnotationRect")]
    public class AnnotationRect : AnnotationSpan
    {
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (IsValid())
                annotationStore.StorePath(GetDrawingPath(), false);
        }

        protected override GraphicsPath ConstructDrawingPath()
        {
            var path = new GraphicsPath();
            if (IsValid())
                path.AddRectangle(RectFFromPoints(StartPoint, EndPoint));
            return path;
        }

        protected override Annotation CreateClone()
        {
            return new AnnotationRect();
        }

        /// <summary>
        /// The stored corners move directly, while each derived corner takes one coordinate from
        /// each stored point, so dragging it moves X on one and Y on the other. Example: corners
        /// (0,0) and (10,5) give the derived corner (0,5); dragging it by (2,3) moves them to (2,0)
        /// and (10,8).
        /// </summary>
        protected override IEnumerable<AnnotationControlPoint> CreateControlPoints()
        {
            yield return new AnnotationControlPoint(this, Points, 0, true);
            yield return new AnnotationControlPoint(this, Points, 1, true);
            yield return new AnnotationControlPoint(this, true) { GetPoint = () => new PointF(Points[0].X, Points[1].Y), MovePoint = (dx, dy) => { Points[0] = new PointF(Points[0].X + dx, Points[0].Y); Points[1] = new PointF(Points[1].X, Points[1].Y + dy); } };
            yield return new AnnotationControlPoint(this, true) { GetPoint = () => new PointF(Points[1].X, Points[0].Y), MovePoint = (dx, dy) => { Points[0] = new PointF(Points[0].X, Points[0].Y + dy); Points[1] = new PointF(Points[1].X + dx, Points[1].Y); } };
        }
    }
}
