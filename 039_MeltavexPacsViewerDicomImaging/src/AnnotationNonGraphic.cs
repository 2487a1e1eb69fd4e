/*
 * Base for annotations that have no shape on the image: it draws nothing, reports empty image
 * bounds, returns null for both ROI calculations, accepts any number of points and is never hit.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using Meltavex.Common.DicomImaging;
    using Meltavex.Common.DicomImaging.Interfaces;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq.Expressions;
    using System.Xml.Serialization;

    public abstract class AnnotationNonGraphic : Annotation
    {
        protected override void DrawGraphic(IGraphicsRenderer graphics, Matrix imageToClientMatrix)
        {
            // No graphic drawn.
        }

        public override RectangleF GetContainingRectFImageCoords()
        {
            return RectangleF.Empty;
        }

        public override ROICalculation GetROICalculation(ImageDicomFileDocumentViewModel image, int frameNumber)
        {
            return null;
        }

        public override ROICalculation GetROICalculationForFlow(ImageDicomFileDocumentViewModel image, int frameNumber)
        {
            return null;
        }

        protected override int GetMaxPoints()
        {
            return int.MaxValue;
        }

        /// <summary>
        /// Always reports a miss with a null hit, so these annotations cannot be picked or dragged
        /// on the image.
        /// </summary>
        protected override bool HitTestGraphic(float x, float y, float radius, out IDraggable annotationHit)
        {
            annotationHit = null;
            return false;
        }
    }
}
