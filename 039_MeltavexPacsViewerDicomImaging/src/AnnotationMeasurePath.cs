/*
 * Implements a freehand path measurement. It sums calibrated segment lengths along the drawn path
 * and, when the calibration has a reference point, adds the positions of the first and last path
 * points. Results are cached in Measurements while the annotation is Complete. GetText shows every
 * finding except the coordinates, and SaveAnnotationToIOD stores the path with that text, anchored
 * at the right edge of the path's bounds.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Text;
    using System.Xml.Serialization;
    using Meltavex.Common.DicomImaging.Interfaces;

    [XmlType("SerializedAnnotationMeasurePath")]
    public class AnnotationMeasurePath : AnnotationPen, IAnnotationText
    {
        /// <summary>
        /// Cached findings; rebuilt whenever the annotation is not Complete or the cache is null.
        /// </summary>
        private FindingMeasurement[] Measurements;

        #region IAnnotationText

        /// <summary>
        /// Writes nothing for an invalid annotation; otherwise it stores the path and then the
        /// unlinked measurement text.
        /// </summary>
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (this.IsValid())
            {
                annotationStore.StorePath(this.GetDrawingPath(), false);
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
            // While the path is still being drawn the findings are rebuilt on each call; after
            // completion the first result is kept.
            if (!this.Complete || this.Measurements == null)
            {
                var list = new List<FindingMeasurement>(base.GetMeasurements());

                var cal = this.Calibration;
                var path = this.GetDrawingPath();

                // An empty path adds nothing beyond the base findings.
                if (path.PointCount > 0)
                {
                    var pointStart = path.PathPoints[0];
                    var pointEnd = path.PathPoints[path.PointCount - 1];

                    // Length is the sum of calibrated segment lengths. Example: points (0,0),
                    // (3,4), (3,10) with one unit per pixel give 5 + 6 = 11.
                    if (path.PointCount > 1 && cal.UnitTypeX == cal.UnitTypeY)
                    {
                        var pathPoints = path.PathPoints;
                        var length = 0.0;
                        for (int i = 1; i < path.PointCount; i++)
                        {
                            length += Math.Abs(Annotation.CalculateDistance(pathPoints[i - 1], pathPoints[i], cal.UnitDeltaX, cal.UnitDeltaY));
                        }
                        list.Add(new FindingMeasurement
                                     {
                                         Type = "Length",
                                         Value = length,
                                         UnitType = UnitTypeNames.GetName(cal.UnitTypeX)
                                     });
                    }
                    else
                    {
                        // A single-point path, or one with mismatched X and Y units, gets a "?"
                        // entry with value 0 and unknown unit; GetText does not filter it, so it
                        // is shown.
                        list.Add(new FindingMeasurement
                                     {
                                         Type = "?",
                                         Value = 0,
                                         UnitType = UnitTypeNames.GetName(UnitType.Unknown)
                                     });
                    }


                    // Start and end positions come from the first and last path points, as offsets
                    // from the reference point shifted by the bounds origin, times units per
                    // pixel.
                    if (this.Calibration.HasReferencePoint)
                    {
                        list.Add(new FindingMeasurement
                                     {
                                         Type = "StartX",
                                         Value = (pointStart.X - (this.Calibration.ReferencePoint.X + this.Calibration.Bounds.X)) * this.Calibration.UnitDeltaX,
                                         UnitType = UnitTypeNames.GetName(this.Calibration.UnitTypeX)
                                     });
                        list.Add(new FindingMeasurement
                                     {
                                         Type = "StartY",
                                         Value = (pointStart.Y - (this.Calibration.ReferencePoint.Y + this.Calibration.Bounds.Y)) * this.Calibration.UnitDeltaY,
                                         UnitType = UnitTypeNames.GetName(this.Calibration.UnitTypeY)
                                     });
                        list.Add(new FindingMeasurement
                                     {
                                         Type = "EndX",
                                         Value = (pointEnd.X - (this.Calibration.ReferencePoint.X + this.Calibration.Bounds.X)) * this.Calibration.UnitDeltaX,
                                         UnitType = UnitTypeNames.GetName(this.Calibration.UnitTypeX)
                                     });
                        list.Add(new FindingMeasurement
                                     {
                                         Type = "EndY",
                                         Value = (pointEnd.Y - (this.Calibration.ReferencePoint.Y + this.Calibration.Bounds.Y)) * this.Calibration.UnitDeltaY,
                                         UnitType = UnitTypeNames.GetName(this.Calibration.UnitTypeY)
                                     });
                    }
                }

                this.Measurements = list.ToArray();
            }

            return this.Measurements;
        }

        #endregion

        #region Overridden

        protected override Annotation CreateClone()
        {
            // The new instance gets no state set here.
            return new AnnotationMeasurePath();
        }

        public override string GetText()
        {
            var sw = new StringBuilder();

            foreach (var meas in this.GetMeasurements())
            {
                // Coordinate findings are always hidden from the text; every other finding gets
                // its own line.
                switch (meas.Type)
                {
                    case "StartX":
                    case "StartY":
                    case "EndX":
                    case "EndY":
                        break;
                    default:
                        sw.AppendLine(meas.ToString());
                        break;
                }
            }

            return sw.ToString();
        }

        public override PointF GetTextAnchor()
        {
            // Anchors the text at the right edge of the containing rectangle, halfway down its
            // height.
            var containingRect = GetContainingRectFImageCoords();
            return new PointF(containingRect.X + containingRect.Width, containingRect.Y + containingRect.Height / 2);
        }

        #endregion
    }

}
