using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Point Annotation_v3.  Allows the user to specify a point or measure a point
    /// </summary>
    [XmlType("SerializedAnnotationMeasurePoint")]
    public class AnnotationMeasurePoint : AnnotationPoint, IAnnotationText
    {
        FindingMeasurement[] _measurements;
        /// <summary>
        /// Save the annotation to the DICOM concrete source of DicomImageGraphicLayer.
        /// 
        /// </summary>
        /// <param name="annotationStore"></param>
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            // Saving needs only a valid anchor, not a complete set of points.
            if (this.AnchorValid)
            {
                annotationStore.StorePointGraphic(Anchor);
                annotationStore.StoreText(new SimpleText() { Text = GetText(), AnchorPoint = GetTextAnchor(), LinkAnchorPointAndText = false });
            }
        }

        protected override FindingMeasurement[] GetMeasurements()
        {
            // As with the length measure, the measurements are cached only once the annotation is
            // Complete.
            if (!Complete || _measurements == null)
            {
                List<FindingMeasurement> measurements = new List<FindingMeasurement>(base.GetMeasurements());
                UnitType typeY = Calibration.UnitTypeY;
                // Point values are reported only relative to the calibration origin. Without a
                // reference point, only the base measurements remain.
                if (Calibration.HasReferencePoint)
                {
                    measurements.Add(new FindingMeasurement()
                    {
                        Type = "PointX",
                        Value = (Anchor.X - (Calibration.ReferencePoint.X + Calibration.Bounds.X)) * Calibration.UnitDeltaX,
                        UnitType = UnitTypeNames.GetName(Calibration.UnitTypeX)
                    });
                    measurements.Add(new FindingMeasurement()
                    {
                        Type = "PointY",
                        Value = (Anchor.Y - (Calibration.ReferencePoint.Y + Calibration.Bounds.Y)) * Calibration.UnitDeltaY,
                        UnitType = UnitTypeNames.GetName(Calibration.UnitTypeY)
                    });

                    if (typeY == UnitType.CentimetersPerSecond)
                    {

                        // Anchor PG
                        double v1 = ((Anchor.Y - (Calibration.ReferencePoint.Y + Calibration.Bounds.Y)) * Calibration.UnitDeltaY) / 100.0f;
                        double anchorPG = 4.0f * (v1 * v1);

                        measurements.Add(new FindingMeasurement()
                        {
                            Type = "PointY Derived",
                            Name = "PG",
                            Value = anchorPG,
                            UnitType = UnitTypeNames.GetName(UnitType.MillimetersOfMercury)
                        });
                    }
                }
                _measurements = measurements.ToArray();
            }
            return _measurements;
        }

        /// <summary>
        /// Return a new Annotation that has the same properties as this one.
        /// </summary>
        /// <returns></returns>
        protected override Annotation CreateClone()
        {
            return new AnnotationMeasurePoint();
        }

        /// <summary>
        /// Return the text to display for this Annotation.  This string is suitable
        /// for display.
        /// </summary>
        /// <returns></returns>
        public override string GetText()
        {
            StringBuilder sb = new StringBuilder();
            
            FindingMeasurement[] measurements = GetMeasurements();

            foreach (FindingMeasurement measurement in measurements)
            {
                // Unlike the length measure, every measurement is listed here, including the raw
                // PointX and PointY values.
                sb.AppendLine(measurement.ToString());
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// This returns the position in pixel coordinates to anchor the top left corner of 
        /// the text.  In this case, it returns the Anchor property.
        /// </summary>
        /// <returns>Returns the Anchor property.</returns>
        public override PointF GetTextAnchor()
        {
            return Anchor;
        }
    }
}
