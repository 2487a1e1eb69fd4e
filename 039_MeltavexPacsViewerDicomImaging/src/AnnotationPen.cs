/*
 * Freehand pen stroke: every drag position and the final point are appended with no upper limit,
 * drawn as an open polyline and stored once valid.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using Meltavex.Common.DicomImaging;
    using Meltavex.Common.DicomImaging.Interfaces;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    [XmlType("SerializedAnnotationPen")]
    public class AnnotationPen : AnnotationPath
    {
        /// <summary>
        /// Stores the stroke path only when IsValid holds, which for a pen means at least two
        /// points.
        /// </summary>
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (IsValid())
                annotationStore.StorePath(GetDrawingPath(), false);
        }

        #region Private

        protected override GraphicsPath ConstructDrawingPath()
        {
            var path = new GraphicsPath();
            if (Points.Count > 1)
            {
                path.AddLines(Points.ToArray());
            }

            return path;
        }
        #endregion
        
        /// <summary>
        /// Dragging appends every intermediate position, which makes the line freehand.
        /// </summary>
        public override void DragPoint(PointF newPt)
        {
            AddPoint(newPt);
        }

        public override void LastPoint(PointF newPt)
        {
            AddPoint(newPt);
        }        

        protected override int GetMaxPoints()
        {
            return int.MaxValue;
        }

        protected override Annotation CreateClone()
        {
            return new AnnotationPen();
        }
    }
}
