/*
 * Base for single-point annotations: the anchor is stored as the first entry of the inherited
 * Points list, so one placed point defines the whole shape. Subclasses only draw the marker; this
 * class moves the anchor into client coordinates, bounds it with a one-pixel box, and asks
 * ROICalculation for the value at that point. The point's average value is carried through XML as
 * a string.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;
using Meltavex.Libraries.Dicom;

namespace Meltavex.Libraries.Dicom
{
    public abstract class AnnotationAnchor : Annotation
    {
        protected AnnotationAnchor()
            : base()
        {
        }

        [XmlElement("anchorPt")]
        public System.Drawing.PointF Anchor
        {
            // Returns PointF.Empty instead of throwing when no point has been placed, so reading
            // an unset anchor gives (0,0).
            get
            {
                if (AnchorValid)
                {
                    return Points[0];
                }
                else
                {
                    return System.Drawing.PointF.Empty;
                }
            }
            // Appends when the list is empty and otherwise overwrites index 0; any later entries
            // are left as they are.
            set
            {
                if (Points.Count < 1)
                {
                    Points.Add(value);
                }
                else
                {
                    Points[0] = value;
                }
            }
        }

        [XmlElement("anchorPtValid")]
        public bool AnchorValid
        {
            get
            {
                return Points.Count > 0;
            }
            // The getter derives validity from the point count, so a value written here only
            // reaches Complete.
            set
            {
                Complete = value;
            }
        }

        public override bool IsValid()
        {
            return Points.Count > 0;
        }

        protected override int GetMaxPoints()
        {
            return 1;
        }

        public override RectangleF GetContainingRectFImageCoords()
        {
            // A 1x1 square centred on the anchor: an anchor at (10,20) gives X 9.5, Y 19.5, width
            // and height 1.
            return new RectangleF(new PointF(Anchor.X - 0.5f, Anchor.Y - 0.5f), new SizeF(1, 1));
        }

        protected override void DrawGraphic(IGraphicsRenderer graphics, Matrix imageToClientMatrix)
        {
            if (IsValid())
            {
                DrawPointClientCoords(graphics, TransformPoint(Anchor, imageToClientMatrix));
            }
        }

        protected abstract void DrawPointClientCoords(IGraphicsRenderer graphics, PointF point);

        public override ROICalculation GetROICalculation(DicomImage image, int frameNumber)
        {
            return Libraries.Dicom.ROICalculation.Compute(this.Anchor, image, frameNumber);
        }

        [XmlElement("roiValue", IsNullable = false)]
        public string RoiValue
        {
            // Null when nothing is calculated, and with IsNullable = false the serializer then
            // omits the element.
            get { return this.ROICalculation.Calculated ? this.ROICalculation.Average.ToString() : null; }
            set { this.ROICalculation.Average = float.Parse(value); }
        }
    }
}
