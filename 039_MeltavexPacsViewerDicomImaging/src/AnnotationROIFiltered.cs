/*
 * Circle region of interest whose statistics and display include only the pixels whose value
 * passes ValueFilter, which each subclass supplies. Both ROI calculations pass that filter along
 * with the circle's ROI path. Once the circle is complete, the matching pixels inside it are found
 * once and cached. They are then drawn as small squares and used to place the text at the
 * bottom-right of their bounds.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using Meltavex.Common.DicomImaging;
    using Meltavex.Common.DicomImaging.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Xml.Serialization;

    [XmlType("SerializedAnnotationROIFiltered")]
    public abstract class AnnotationROIFiltered : AnnotationCircle, IAnnotationROI, IAnnotationText
    {
        /// <summary>
        /// Cached pixels inside the circle that passed the filter; null until first computed and
        /// not recomputed afterwards in this class.
        /// </summary>
        private List<PointF> _filteredPoints;
        private RectangleF _filteredBounds;

        /// <summary>
        /// Test applied to each raw pixel value; returning true keeps the pixel.
        /// </summary>
        public abstract Predicate<float> ValueFilter { get; }

        public override ROICalculation GetROICalculation(ImageDicomFileDocumentViewModel image, int frameNumber)
        {
            return ROICalculation.Compute(GetROIPath(), image, frameNumber, this.ValueFilter);
        }

        public override ROICalculation GetROICalculationForFlow(ImageDicomFileDocumentViewModel image, int frameNumber)
        {
            return ROICalculation.ComputeForFlow(GetROIPath(), image, frameNumber, this.ValueFilter);
        }

        /// <summary>
        /// Gets the filtered bounds, which excludes any points where the ValueFilter evaluates to false.
        /// </summary>
        public RectangleF FilteredBounds
        {
            get
            {
                CalculateFilteredPoints();
                return _filteredBounds;
            }
        }

        #region Protected

        protected override void DrawGraphic(IGraphicsRenderer graphics, Matrix imageToClientMatrix)
        {
            if (!this.Complete)
            {
                base.DrawGraphic(graphics, imageToClientMatrix);
                return;
            }
            // Each filtered pixel is mapped to client coordinates and drawn as a 2x2 square
            // centred on it, using a pen two units wide.
            CalculateFilteredPoints();

            _filteredPoints.ForEach(point =>
                {
                    var pt = TransformPoint(point, imageToClientMatrix);
                    graphics.DrawRectangle(new Pen(this.Brush, 2), new RectangleF(pt.X - 1, pt.Y - 1, 2, 2));
                });
        }

        public override PointF GetTextAnchor()
        {
            if (!this.Complete)
            {
                return base.GetTextAnchor();
            }

            // When no pixel passes, FilteredBounds is RectangleF.Empty and the anchor falls at (0,
            // 0).
            RectangleF bounds = this.FilteredBounds;
            return new PointF(bounds.X + bounds.Width, bounds.Y + bounds.Height);
        }

        #endregion

        #region Private

        private void CalculateFilteredPoints()
        {
            if (_filteredPoints == null)
            {
                GraphicsPath path = this.GetDrawingPath();
                var pathBounds = path.GetBounds();
                // Pixels are scanned on whole-number coordinates: for inflated bounds from 3.6 to
                // 10.2, x runs from 3 to 9, since both ends are truncated and the right end is
                // exclusive.
                pathBounds.Inflate(1, 1);

                Region region = new Region(path);

                var filteredPoints = new List<PointF>();

                // get pixel data
                byte[] pixelData = _image.GetPixelData(_frameNumber).GetPixelDataBuffer(false);

                for (int x = (int)pathBounds.Left; x < (int)pathBounds.Right; x++)
                    for (int y = (int)pathBounds.Top; y < (int)pathBounds.Bottom; y++)
                    {
                        Point point = new Point(x, y);

                        // Only grid points inside the circle's region are read and tested against
                        // the filter.
                        if (region.IsVisible(point))
                        {
                            int value = _image.GetPixelValue(pixelData, x, y);

                            if (ValueFilter(value))
                            {
                                filteredPoints.Add(new PointF(x, y));
                            }
                        }
                    }

                _filteredPoints = filteredPoints;
                _filteredBounds = AnnotationPath.GetContainingRectFImageCoords(_filteredPoints);
            }
        }

        #endregion
    }
}
