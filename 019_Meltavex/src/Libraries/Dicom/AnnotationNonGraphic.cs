/*
 * Base for annotations that show nothing on the image. Drawing does nothing, the bounding
 * rectangle is empty, no ROI calculation is produced, and the point count is unlimited.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Libraries.Dicom {
    public abstract class AnnotationNonGraphic: Annotation {
        protected override void DrawGraphic(IGraphicsRenderer graphics, Matrix imageToClientMatrix) {
        }

        public override RectangleF GetContainingRectFImageCoords() {
            return RectangleF.Empty;
        }

        public override ROICalculation GetROICalculation(DicomImage image, int frameNumber) {
            return null;
        }

        protected override int GetMaxPoints() {
            return int.MaxValue;
        }
    }
}
