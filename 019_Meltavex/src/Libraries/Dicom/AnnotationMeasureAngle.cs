using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Represents a Annotation_v3 in the shape of an angle.
    /// </summary>
    [XmlType("SerializedAnnotationMeasureAngle")]
    public class AnnotationMeasureAngle : AnnotationPath, IAnnotationText
    {
        double mAngle;
        bool mAngleDirty = false;

        /// <summary>
        /// Save the annotation to the DICOM concrete source of DicomImageGraphicLayer.
        /// 
        /// </summary>
        /// <param name="annotationStore"></param>
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (IsValid())
            {
                // The path connects the three points as two lines that meet at Points[1], the
                // vertex.
                annotationStore.StorePath(GetDrawingPath(), false);
                annotationStore.StoreText(new SimpleText() { Text = GetText(), AnchorPoint = GetTextAnchor(), LinkAnchorPointAndText = false });
            }
        }

        /// <summary>
        /// Return the GraphicsPath based on the set of points that this Annotation_v3 has.
        /// Connects the points with lines.
        /// </summary>
        /// <returns>GraphicsPath that describes the lines formed from the current set of points.  
        /// GraphicsPath must be disposed of properly.</returns>
        protected override GraphicsPath GetDrawingPath()
        {
            GraphicsPath gp = new GraphicsPath();
            if (Points.Count >= 2)
            {
                gp.AddLines(this.Points.ToArray());                
            }
            return gp;
        }

        /// <summary>
        /// Returns whether or not the object is in a valid complete state.
        /// </summary>
        public override bool IsValid()
        {
            return Points.Count == 3;
        }

        /// <summary>
        /// Used for the interactive point placement process. 
        /// Returns the maximum number of points that the Annotation_v3 can have.
        /// </summary>
        /// <returns>The maximum number of points for this specific Annotation_v3.</returns>
        protected override int GetMaxPoints()
        {
            return 3;
        }

        private void CalculateAngle()
        {
            if (IsValid() && !mAngleDirty)
            {
                // Distances use the calibrated unit sizes, so the angle is measured in physical
                // space. This can differ from the on-screen angle when the X and Y units differ.
                double a = Annotation.CalculateDistance(Points[0], Points[2], this.Calibration.UnitDeltaX, this.Calibration.UnitDeltaY);
                double b = Annotation.CalculateDistance(Points[1], Points[2], this.Calibration.UnitDeltaX, this.Calibration.UnitDeltaY);
                double c = Annotation.CalculateDistance(Points[0], Points[1], this.Calibration.UnitDeltaX, this.Calibration.UnitDeltaY);

                double angleA = 0.0;
                double angleB = 0.0;
                double angleC = 0.0;

                // The law of cosines is applied to the longest side. The law of sines is then used
                // for a smaller angle, which is never obtuse, so the Asin result is unambiguous.
                if (a >= b && a >= c)
                {
                    angleA = Math.Acos((b * b + c * c - a * a) / (2 * b * c));
                    angleB = Math.Asin(b * Math.Sin(angleA) / a);
                    angleC = Math.PI - angleA - angleB;
                }
                else if (b >= a && b >= c)
                {
                    angleB = Math.Acos((a * a + c * c - b * b) / (2 * a * c));
                    angleC = Math.Asin(c * Math.Sin(angleB) / b);
                    angleA = Math.PI - angleB - angleC;
                }
                else if (c >= a && c >= b)
                {
                    angleC = Math.Acos((a * a + b * b - c * c) / (2 * a * b));
                    angleA = Math.Asin(a * Math.Sin(angleC) / c);
                    angleB = Math.PI - angleA - angleC;
                }

                // Only angleA is reported. It is the angle opposite side a (Points[0]-Points[2]),
                // which is the angle at the vertex Points[1].
                mAngle = angleA / Math.PI * 180;
                mAngleDirty = true;
            }
        }

        /// <summary>
        /// Return a new Annotation that has the same properties as this one.
        /// </summary>
        /// <returns></returns>
        protected override Annotation CreateClone()
        {
            return new AnnotationMeasureAngle();
        }

        /// <summary>
        /// Return the text to display for this Annotation.  This string is suitable
        /// for display.
        /// </summary>
        /// <returns></returns>
        public override string GetText()
        {
            if (!IsValid())
                return "";

            if (!mAngleDirty)
                CalculateAngle();

            // "F" formats with the current culture's default number of decimal places, usually
            // two.
            return this.mAngle.ToString("F") + "º";
        }

        /// <summary>
        /// This returns the position in pixel coordinates to anchor the top left corner of 
        /// the text.  
        /// Returns the second point, the vertex of the angle.
        /// </summary>
        /// <returns></returns>
        public override PointF GetTextAnchor()
        {
            if (Points.Count > 1)
                return Points[1];
            return PointF.Empty;
        }
    }
}
