/*
 * Circle-shaped region of interest that keeps only pixels whose value passes a subclass's
 * ValueFilter, and passes the same filter to the ROI computation. Once complete, it scans the
 * pixels inside the drawing path and caches the matching positions and their bounding rectangle.
 * It then draws each match as a point. The scan runs only while _foundPoints is null, triggered by
 * drawing, the text anchor or FilteredBounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Libraries.Dicom {
    [XmlType(TypeName = "SerializedAnnotationROIFiltered")]
    public abstract class AnnotationROIFiltered: AnnotationCircle, IAnnotationROI, IAnnotationText {
        /// <summary>
        /// Image coordinates of the pixels that passed the filter; null until FindPixels runs.
        /// </summary>
        private List<PointF> _foundPoints;
        private RectangleF _imageCoordsBoundingRect;

        public override ROICalculation GetROICalculation(DicomImage image, int frameNumber) {
            var roiPath = GetROIPath();
            var valueFilter = ValueFilter;
            var roiCalc = ROICalculation.Compute(roiPath, image, frameNumber, valueFilter);
            return roiCalc;
        }

        public RectangleF FilteredBounds {
            get {
                FindPixels();
                return _imageCoordsBoundingRect;
            }
        }

        /// <summary>
        /// While the circle is still being drawn, the plain outline is shown; afterwards only the
        /// filtered pixels are drawn.
        /// </summary>
        protected override void DrawGraphic(IGraphicsRenderer graphics, Matrix imageToClientMatrix) {
            if (!Complete) {
                base.DrawGraphic(graphics, imageToClientMatrix);
                return;
            }
            FindPixels();
            _foundPoints.ForEach(s => graphics.DrawPoint(Brush, TransformPoint(s, imageToClientMatrix)));
        }

        public abstract Predicate<int> ValueFilter { get; }

        /// <summary>
        /// Once complete, the text sits at the bottom-right corner of the filtered pixels' bounds
        /// rather than the circle's.
        /// </summary>
        public override PointF GetTextAnchor() {
            if (!Complete) {
                return base.GetTextAnchor();
            }
            var rect = FilteredBounds;
            return new PointF(rect.X + rect.Width, rect.Y + rect.Height);
        }

        /// <summary>
        /// Tests each integer pixel position over the path bounds grown by one unit against the
        /// path region before reading its value from the frame buffer. The bounding rectangle of
        /// the matches is computed with the shared point helper, so no matches give an empty
        /// rectangle.
        /// </summary>
        private void FindPixels() {
            if (_foundPoints == null) {
                var roiPath = GetDrawingPath();
                var bounds = roiPath.GetBounds();
                bounds.Inflate(1, 1);
                Region roiRegion = new Region(roiPath);
                List<PointF> foundPoints = new List<PointF>();
                var pixelBuffer = _image.GetPixelDataBuffer(_frameNumber, false);

                for (var x = (int)bounds.Left; x < (int)bounds.Right; x++) {
                    for (var y = (int)bounds.Top; y < (int)bounds.Bottom; y++) {
                        var pt = new Point(x, y);
                        if (roiRegion.IsVisible(pt)) {
                            var pixelValue = _image.GetPixelValue(pixelBuffer, x, y);
                            if (ValueFilter(pixelValue)) {
                                foundPoints.Add(new PointF(x, y));
                            }
                        }
                    }
                }
                _foundPoints = foundPoints;
                _imageCoordsBoundingRect = AnnotationPath.GetContainingRectFImageCoords(_foundPoints);
            }
        }
    }
}
