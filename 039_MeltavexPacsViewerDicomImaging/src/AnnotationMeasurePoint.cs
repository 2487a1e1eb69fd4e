/*
 * Implements a single-point measurement. When the calibration has a reference point, it reports
 * the point's calibrated X and Y and, on a cm/s Y axis, a pressure value from 4 times the squared
 * velocity. Findings are cached in Measurements until InvalidateRoi clears them or while the
 * annotation is incomplete. Every finding is listed in the text, which SaveAnnotationToIOD stores
 * at the point itself next to a point graphic.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;
    using System.Xml.Serialization;
    using Meltavex.Common.DicomImaging.Interfaces;

    [XmlType("SerializedAnnotationMeasurePoint")]
    public class AnnotationMeasurePoint : AnnotationPoint, IAnnotationText
    {
        /// <summary>
        /// Cached findings; null until computed, and recomputed while the annotation is not
        /// Complete.
        /// </summary>
        private FindingMeasurement[] Measurements;

        #region IAnnotationText

        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            // Stores nothing unless the anchor is valid; otherwise it stores the point graphic
            // first and then the unlinked text.
            if (this.AnchorValid) {
                annotationStore.StorePointGraphic(this.Anchor);
                annotationStore.StoreText(new SimpleText
                                              {
                                                  Text = this.GetText(),
                                                  AnchorPoint = this.GetTextAnchor(),
                                                  LinkAnchorPointAndText = false
                                              });
            }
        }

        /// <summary>
        /// Returns the set of <see cref="FindingMeasurement"/> objects.
        /// </summary>
        /// <returns>An <see cref="FindingMeasurement"/> for Length or DeltaX/DeltaY dependings on the Calibrations <see cref="UnitType"/></returns>
        protected override FindingMeasurement[] GetMeasurements()
        {
            if (!this.Complete || this.Measurements == null)
            {
                var list = new List<FindingMeasurement>(base.GetMeasurements());
                var cal = this.Calibration;

                var unitY = cal.UnitTypeY;

                // Without a reference point only the base class findings are returned.
                if (this.Calibration.HasReferencePoint)
                {
                    list.Add(new FindingMeasurement
                                 {
                                     Type = "PointX",
                                     Value = (this.Anchor.X - (this.Calibration.ReferencePoint.X + this.Calibration.Bounds.X)) * this.Calibration.UnitDeltaX,
                                     UnitType = UnitTypeNames.GetName(this.Calibration.UnitTypeX)
                                 });
                    list.Add(new FindingMeasurement
                                 {
                                     Type = "PointY",
                                     Value = (this.Anchor.Y - (this.Calibration.ReferencePoint.Y + this.Calibration.Bounds.Y)) * this.Calibration.UnitDeltaY,
                                     UnitType = UnitTypeNames.GetName(this.Calibration.UnitTypeY)
                                 });

                    if (unitY == UnitType.CentimetersPerSecond)
                    {
                        // Example: 150 px from the reference with UnitDeltaY 2 gives 300 cm/s, 3
                        // m/s, and 4 × 9 = 36 mmHg; squaring makes the sign of the offset
                        // irrelevant.
                        var realY = (this.Anchor.Y - (this.Calibration.ReferencePoint.Y + this.Calibration.Bounds.Y)) * this.Calibration.UnitDeltaY / 100.0F; // in m/s
                        var trans = (Math.Pow((realY), 2) * 4); // in mmHg

                        list.Add(new FindingMeasurement
                                     {
                                         Type = "PointY Derived",
                                         Name = "PG",
                                         Value = trans,
                                         UnitType = UnitTypeNames.GetName(UnitType.MillimetersOfMercury)
                                     });
                    }
                }

                this.Measurements = list.ToArray();
            }

            return this.Measurements;
        }

        #endregion

        internal override void InvalidateRoi()
        {
            base.InvalidateRoi();

            // Clearing the cache forces the next GetMeasurements call to recompute with the
            // current anchor and calibration.
            this.Measurements = null;
        }

        #region Overridden

        protected override Annotation CreateClone()
        {
            // The new instance gets no state set here.
            return new AnnotationMeasurePoint();
        }

        public override string GetText()
        {
            // Lists every finding, coordinates included, one per line.
            var sw = new StringBuilder();

            foreach (var meas in this.GetMeasurements())
            {
                sw.AppendLine(meas.ToString());
            }

            return sw.ToString();
        }

        public override PointF GetTextAnchor()
        {
            // The text is anchored exactly at the measured point.
            return this.Anchor;
        }

        #endregion
    }
}
