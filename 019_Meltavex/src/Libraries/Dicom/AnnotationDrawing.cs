/*
 * Base for annotations drawn as a GraphicsPath. Subclasses build the path in image coordinates;
 * this class transforms it to client space for drawing, uses the centre of its bounds as the text
 * anchor, and passes it to ROICalculation when the subclass implements IAnnotationROI. Region
 * statistics go through XML as string properties that are written only when a calculation exists
 * and that mark it calculated when read.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;
using Meltavex.Libraries.Dicom;

namespace Meltavex.Libraries.Dicom
{
    public abstract class AnnotationDrawing : Annotation
    {
        #region Serialized properties

        [XmlElement("roiAvg", IsNullable = false)]
        public string ROIAvg
        {
            // Null when nothing is calculated, which leaves the element out of the XML.
            get { return ROICalculation.Calculated ? ROICalculation.Average.ToString() : null; }
            set { ROICalculation.Average = float.Parse(value); }
        }

        /// <summary>
        /// The validity elements are never written; reading any of them sets Calculated to true.
        /// </summary>
        [XmlElement("roiAvgValid", IsNullable = false)]
        public virtual string ROIAvgValid
        {
            get { return null; }
            set { ROICalculation.Calculated = true; }
        }

        [XmlElement("roiStdDev", IsNullable = false)]
        public string ROIStdDev
        {
            get { return ROICalculation.Calculated ? ROICalculation.StdDev.ToString() : null; }
            set { ROICalculation.StdDev = float.Parse(value); }
        }

        [XmlElement("roiStdDevValid", IsNullable = false)]
        public virtual string ROIStdDevValid
        {
            get { return null; }
            set { ROICalculation.Calculated = true; }
        }

        [XmlElement("roiSum", IsNullable = false)]
        public string ROISum
        {
            get { return ROICalculation.Calculated ? ROICalculation.Sum.ToString() : null; }
            set { ROICalculation.Sum = float.Parse(value); }
        }

        [XmlElement("roiMax", IsNullable = false)]
        public string ROIMax
        {
            get { return ROICalculation.Calculated ? ROICalculation.Max.ToString() : null; }
            set { ROICalculation.Max = float.Parse(value); }
        }

        [XmlElement("roiMedian", IsNullable = false)]
        public string ROIMedian
        {
            get { return ROICalculation.Calculated ? ROICalculation.Median.ToString() : null; }
            set { ROICalculation.Median = float.Parse(value); }
        }

        [XmlElement("roiCount", IsNullable = false)]
        public string ROICount
        {
            get { return ROICalculation.Calculated ? ROICalculation.Count.ToString() : null; }
            set { ROICalculation.Count = int.Parse(value); }
        }

        [XmlElement("roiArea", IsNullable = false)]
        public string ROIArea
        {
            get { return ROICalculation.Calculated ? ROICalculation.Area.ToString() : null; }
            set { ROICalculation.Area = float.Parse(value); }
        }

        [XmlElement("roiThickness", IsNullable = false)]
        public string ROIThickness
        {
            get { return ROICalculation.Calculated ? ROICalculation.Thickness.ToString() : null; }
            set { ROICalculation.Thickness = float.Parse(value); }
        }

        /// <summary>
        /// Written as "true" only when calculated, but any value read back, even "false", sets
        /// Calculated.
        /// </summary>
        [XmlElement("roiValid", IsNullable = false)]
        public string ROIValid
        {
            get { return ROICalculation.Calculated ? "true" : null; }
            set { ROICalculation.Calculated = true; }
        }

        #endregion

        protected AnnotationDrawing() : base()
        {
        }

        protected abstract GraphicsPath GetDrawingPath();

        protected override void DrawGraphic(IGraphicsRenderer graphics, Matrix imageToClientMatrix)
        {
            var path = GetDrawingPath();
            // Empty or null paths are skipped; Transform changes this path object in place before
            // it is drawn in client coordinates.
            if (path != null && path.PointCount > 0)
            {
                path.Transform(imageToClientMatrix);
                graphics.DrawPath(Pen, path);
            }
        }

        /// <summary>
        /// Subclasses can override this when the region used for statistics differs from the drawn
        /// outline.
        /// </summary>
        public virtual GraphicsPath GetROIPath()
        {
            return GetDrawingPath();
        }

        public override PointF GetTextAnchor()
        {
            var rect = GetContainingRectFImageCoords();
            // The centre of the bounds: a rectangle at (10,20) of size 40x60 gives (30,50).
            return new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
        }

        public override ROICalculation GetROICalculation(DicomImage image, int frameNumber)
        {
            // Annotations that are not IAnnotationROI pass a null path.
            return Libraries.Dicom.ROICalculation.Compute(this is IAnnotationROI ? GetROIPath() : null, image, frameNumber);
        }
    }
}
