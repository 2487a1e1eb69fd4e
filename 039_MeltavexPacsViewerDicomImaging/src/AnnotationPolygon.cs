/*
 * Closed polygon built on the pen's point handling: while drawing it shows an open polyline, and
 * once Complete it closes the outline; it needs at least three points to be valid.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using Meltavex.Common.DicomImaging;
    using Meltavex.Common.DicomImaging.Interfaces;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Xml.Serialization;

    [XmlType("SerializedAnnotationPolygon")]
    public class AnnotationPolygon : AnnotationPen
    {
        /// <summary>
        /// Complete takes precedence over the point count; before completion, fewer than two points
        /// give an empty path.
        /// </summary>
        protected override GraphicsPath ConstructDrawingPath()
        {
            var path = new GraphicsPath();
            if(Complete)
                path.AddPolygon(Points.ToArray());
            else if (Points.Count > 1)
                path.AddLines(Points.ToArray());
            return path;
        }

        public override bool IsValid()
        {
            return Points.Count > 2;
        }

        protected override Annotation CreateClone()
        {
            return new AnnotationPolygon();
        }

        /// <summary>
        /// Allows inheriting classes to call base method.
        /// </summary>
        internal void DrawGraphicInternal(IGraphicsRenderer graphics, Matrix imageToClientMatrix)
        {
            base.DrawGraphic(graphics, imageToClientMatrix);
        }
    }
}
