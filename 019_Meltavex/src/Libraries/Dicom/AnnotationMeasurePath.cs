/*
 * Measures the length of a freehand pen stroke. It walks the drawn path and sums calibrated
 * segment lengths when both axes share a unit. If the calibration has a reference point, it also
 * adds start and end coordinates relative to it. The list is rebuilt on every call while the
 * stroke is being drawn and cached once complete. GetText turns all but the coordinate entries
 * into lines, and the save step writes the path with that text at the middle of the stroke's right
 * edge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Text;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;
// ReSharper disable InconsistentNaming

namespace Meltavex.Libraries.Dicom
{
    [XmlType("SerializedAnnotationMeasurePath")]
    public class AnnotationMeasurePath : AnnotationPen, IAnnotationText
    {
        #region Private Fields
        /// <summary>
        /// The last computed measurement list. While the stroke is incomplete it is overwritten on
        /// every call.
        /// </summary>
        private FindingMeasurement[] mFindingMeasurements;
        #endregion

        #region Public Properties

        #endregion

        #region Public Functions
        #endregion

        #region Protected Functions
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (IsValid())
            {
                annotationStore.StorePath(GetDrawingPath(), false);
                annotationStore.StoreText(new SimpleText() { Text = GetText(), AnchorPoint = GetTextAnchor(), LinkAnchorPointAndText = false });
            }
        }

        #endregion

        #region Overrides

        protected override FindingMeasurement[] GetMeasurements()
        {
            // Recomputes whenever the stroke is unfinished or nothing is cached, so the length
            // follows the pen live and is frozen once Complete is set.
            if ((!Complete || mFindingMeasurements == null))
            {
                List<FindingMeasurement> measurements = new List<FindingMeasurement>(base.GetMeasurements());
                RegionalCalibration regionalCalibration = Calibration;

                GraphicsPath path = GetDrawingPath();
                // An empty path adds nothing beyond the base measurements, yet that list is still
                // cached.
                if (path.PointCount > 0)
                {
                    PointF start = path.PathPoints[0];
                    PointF end = path.PathPoints[path.PointCount - 1];
                    // conversion calibration units
                    if (path.PointCount > 1 && regionalCalibration.UnitTypeX == regionalCalibration.UnitTypeY)
                    {
                        // Reached only with at least two points and matching X and Y units.
                        // Otherwise the else branch adds a placeholder entry of type "?" with
                        // value 0.
                        PointF[] points = path.PathPoints;
                        double distance = 0;
                        for (int i = 1; i < path.PointCount; i++)
                        {
                            // Each segment comes from CalculateDistance with the per-axis deltas,
                            // is made positive and is summed. Unlike the area outline, the stroke
                            // is not closed back to its first point.
                            distance += Math.Abs(CalculateDistance(points[i-1], points[i], regionalCalibration.UnitDeltaX, regionalCalibration.UnitDeltaY));
                        }
                        measurements.Add(new FindingMeasurement { Type = "Length", Value = distance, UnitType = UnitTypeNames.GetName(regionalCalibration.UnitTypeX) });
                    }
                    else
                    {
                        // Bail out...
                        measurements.Add(new FindingMeasurement { Type = "?", Value = 0, UnitType = UnitTypeNames.GetName(UnitType.Unknown) });
                    }

                    // start/end points of line
                    if (Calibration.HasReferencePoint)
                    {
                        // Offsets are measured from the reference point after Calibration.Bounds
                        // moves it into image coordinates, then scaled per axis.
                        measurements.Add(new FindingMeasurement { Type = "StartX", Value = (start.X - (Calibration.ReferencePoint.X + Calibration.Bounds.X)) * Calibration.UnitDeltaX, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeX) });
                        measurements.Add(new FindingMeasurement { Type = "StartY", Value = (start.Y - (Calibration.ReferencePoint.Y + Calibration.Bounds.Y)) * Calibration.UnitDeltaY, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeY) });
                        measurements.Add(new FindingMeasurement { Type = "EndX", Value = (end.X - (Calibration.ReferencePoint.X + Calibration.Bounds.X)) * Calibration.UnitDeltaX, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeX) });
                        measurements.Add(new FindingMeasurement { Type = "EndY", Value = (end.Y - (Calibration.ReferencePoint.Y + Calibration.Bounds.Y)) * Calibration.UnitDeltaY, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeY) });
                    }

                }
                mFindingMeasurements = measurements.ToArray();

            }
            return mFindingMeasurements;
        }
        protected override Annotation CreateClone()
        {
            return new AnnotationMeasurePath();
        }
        /// <summary>
        /// The four coordinate entries stay in the measurement list but are left out of the
        /// displayed text.
        /// </summary>
        public override string GetText()
        {
            StringBuilder builder = new StringBuilder();
            foreach (FindingMeasurement measurement in GetMeasurements())
            {
                switch (measurement.Type)
                {
                    case "StartX":
                    case "StartY":
                    case "EndX":
                    case "EndY":
                        break;
                    default:
                        builder.AppendLine(measurement.ToString());
                        break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Example: bounds at (10, 20) sized 100 × 40 put the text at (110, 40).
        /// </summary>
        public override PointF GetTextAnchor()
        {
            RectangleF bounds = GetContainingRectFImageCoords();
            // Mid-right of containing rectangle
            return new PointF(bounds.X + bounds.Width, bounds.Y + bounds.Height / 2);
        }

        #endregion

    }
}
