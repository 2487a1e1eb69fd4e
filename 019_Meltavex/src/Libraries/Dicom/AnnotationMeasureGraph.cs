/*
 * Measures a freehand trace such as a velocity curve. Every drag adds a point, and with a
 * calibration of centimetres per second against seconds, the first and last points are pinned to
 * the reference baseline. Once complete, GetMeasurements derives the peak and mean of the traced
 * values, a Simpson-weighted integral, start and end positions relative to the reference point,
 * and the X and Y spans, then caches the list. GetText filters that list into display lines. The
 * save step writes the open polyline with that text at the top-right corner of the trace.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;
// ReSharper disable InconsistentNaming

namespace Meltavex.Libraries.Dicom
{

    [XmlType("SerializedAnnotationMeasureGraph")]
    public class AnnotationMeasureGraph : AnnotationPath, IAnnotationText
    {
        #region Public Properties

        #endregion

        #region Private Fields

        /// <summary>
        /// Cached measurement list, filled on the first GetMeasurements call after completion and
        /// returned from then on while Complete stays set.
        /// </summary>
        private FindingMeasurement[] mFindingMeasurements;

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
        /// <summary>
        /// Draws an open polyline rather than a closed polygon. With fewer than two points the path
        /// stays empty.
        /// </summary>
        protected override GraphicsPath GetDrawingPath()
        {
            GraphicsPath path = new GraphicsPath();
            if (Points.Count > 1)
            {
                path.AddLines(Points.ToArray());
            }
            return path;
        }

        /// <summary>
        /// Dragging never moves an existing point: every mouse move appends a new one, which is how
        /// the freehand trace is recorded.
        /// </summary>
        public override void DragPoint(PointF newPt)
        {
            AddPoint(newPt);
        }

        /// <summary>
        /// There is no upper limit on points, so the trace is never finished by point count alone.
        /// </summary>
        protected override int GetMaxPoints()
        {
            return Int32.MaxValue;
        }

        public override void AddPoint(PointF newPt)
        {
            base.AddPoint(newPt);

            // Only the first added point can trigger the pin; later points are kept exactly as
            // given.
            if (Points.Count == 1)
            {
                // Add the first point pinned to the reference (0), not the first mouse click 
                if (Calibration.HasReferencePoint && ((Calibration.UnitTypeY == UnitType.CentimetersPerSecond) && (Calibration.UnitTypeX == UnitType.Seconds)))
                {
                    // The reference point is relative to Calibration.Bounds, so adding Bounds.Y
                    // moves it into image coordinates. Example: ReferencePoint.Y 50 and Bounds.Y
                    // 300 give a baseline at Y 350. A first click at (120, 280) then becomes the
                    // second point, after (120, 350) is inserted at index 0.
                    if (newPt.Y != Calibration.ReferencePoint.Y + Calibration.Bounds.Y)
                    {
                        Points.Insert(0, new PointF(newPt.X, Calibration.ReferencePoint.Y + Calibration.Bounds.Y));
                    }
                }
            }
        }

        /// <summary>
        /// After the base handles the final point, a point with the same X on the baseline is
        /// appended so the curve ends on zero. This is skipped when the final point already lies on
        /// the baseline.
        /// </summary>
        public override void LastPoint(PointF newPt)
        {
            base.LastPoint(newPt);
            if (Points.Count > 1)
            {
                // Add the last point pinned to the reference line
                if (Calibration.HasReferencePoint && ((Calibration.UnitTypeY == UnitType.CentimetersPerSecond) && (Calibration.UnitTypeX == UnitType.Seconds)))
                {
                    if (newPt.Y != Calibration.ReferencePoint.Y + Calibration.Bounds.Y)
                    {
                        base.AddPoint(new PointF(newPt.X, Calibration.ReferencePoint.Y + Calibration.Bounds.Y));
                    }
                }
            }
        }

        protected override FindingMeasurement[] GetMeasurements()
        {
            List<FindingMeasurement> measurements = new List<FindingMeasurement>(base.GetMeasurements());
            // Values are only computed and cached once Complete is set; before that, only the base
            // list is returned.
            if (Complete)
            {
                if (mFindingMeasurements == null)
                {
                    Single integral, valueMaxVelocity, valueMeanVelocity, pressureMaxVelocity, pressureMeanVelocity;
                    PointF start = Points[0];
                    PointF end = Points[Points.Count - 1];

                    CalculateIntegralFromVelocityTrace(out integral, out valueMaxVelocity, out valueMeanVelocity, out pressureMaxVelocity, out pressureMeanVelocity);

                    //
                    // Reportable values
                    //
                    measurements.Add(new FindingMeasurement { Type = "MaxY", Name = "Max", Value = valueMaxVelocity, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeY) });
                    measurements.Add(new FindingMeasurement { Type = "MeanY", Name = "Mean", Value = valueMeanVelocity, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeY) });

                    // start/end points of line
                    // NOTE: points are in Image Coordinate space and need to be translated by Calibration.Bounds
                    if (Calibration.HasReferencePoint)
                    {
                        // Image coordinates are shifted by the reference point plus the
                        // calibration bounds before scaling. Example: start.X 150,
                        // ReferencePoint.X 20, Bounds.X 100 and UnitDeltaX 0.01 give (150 - 120) ×
                        // 0.01 = 0.3.
                        measurements.Add(new FindingMeasurement { Type = "StartX", Value = (start.X - (Calibration.ReferencePoint.X + Calibration.Bounds.X)) * Calibration.UnitDeltaX, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeX) });
                        measurements.Add(new FindingMeasurement { Type = "StartY", Value = (start.Y - (Calibration.ReferencePoint.Y + Calibration.Bounds.Y)) * Calibration.UnitDeltaY, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeY) });
                        measurements.Add(new FindingMeasurement { Type = "EndX", Value = (end.X - (Calibration.ReferencePoint.X + Calibration.Bounds.X)) * Calibration.UnitDeltaX, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeX) });
                        measurements.Add(new FindingMeasurement { Type = "EndY", Value = (end.Y - (Calibration.ReferencePoint.Y + Calibration.Bounds.Y)) * Calibration.UnitDeltaY, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeY) });
                    }

                    // With a velocity-over-time calibration, the integral is reported as a
                    // distance in centimetres and the peak and mean gradients in mmHg. Any other
                    // calibration reports only an integral with unknown units.
                    if ((Calibration.UnitTypeY == UnitType.CentimetersPerSecond) && (Calibration.UnitTypeX == UnitType.Seconds))
                    {
                        // derived calibrated values
                        measurements.Add(new FindingMeasurement { Type = "Integral", Name = "VTI", Value = integral, UnitType = UnitTypeNames.GetName(UnitType.Centimeters) });
                        measurements.Add(new FindingMeasurement { Type = "MaxY Derived", Name = "Max PG", Value = pressureMaxVelocity, UnitType = UnitTypeNames.GetName(UnitType.MillimetersOfMercury) });
                        measurements.Add(new FindingMeasurement { Type = "MeanY Derived", Name = "Mean PG", Value = pressureMeanVelocity, UnitType = UnitTypeNames.GetName(UnitType.MillimetersOfMercury) });
                    }
                    else
                    {
                        measurements.Add(new FindingMeasurement { Type = "Integral", Name = "Integral", Value = integral, UnitType = UnitTypeNames.GetName(UnitType.Unknown) });
                    }

                    // Spans between the first and last point, made positive. When both ends are
                    // pinned to the baseline, DeltaY comes out as zero.
                    measurements.Add(new FindingMeasurement { Type = "DeltaX", Value = Math.Abs((start.X - end.X) * Calibration.UnitDeltaX), UnitType = UnitTypeNames.GetName(Calibration.UnitTypeX) });
                    measurements.Add(new FindingMeasurement { Type = "DeltaY", Value = Math.Abs((start.Y - end.Y) * Calibration.UnitDeltaY), UnitType = UnitTypeNames.GetName(Calibration.UnitTypeY) });

                    // add it all up
                    mFindingMeasurements = measurements.ToArray();

                }
                return mFindingMeasurements;
            }
            return measurements.ToArray();
        }

        /// <summary>
        /// Position entries and DeltaY never reach the text. DeltaX is shown with a "T: " prefix
        /// only when X is calibrated in seconds, and for other X units it is dropped as well.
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
                    case "DeltaX":
                        if (Calibration.UnitTypeX == UnitType.Seconds)
                        {
                            builder.AppendLine(string.Format("T: {0}", measurement.ToString()));
                        }
                        break;
                    case "DeltaY":
                        break;
                    default:
                        builder.AppendLine(measurement.ToString());
                        break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Works on Y offsets from the first point, which on a pinned trace is the baseline. Each
        /// value is therefore a magnitude above or below that point regardless of direction.
        /// </summary>
        private void CalculateIntegralFromVelocityTrace(out Single integral, out Single valueMaxVelocity, out Single valueMeanVelocity, out Single pressureMaxVelocity, out Single pressureMeanVelocity)
        {
            // Example: points from X 100 to X 300 with UnitDeltaX 0.005 give a calibrated width of
            // 1.0.
            var width = Points[Points.Count - 1].X - Points[0].X;
            float localWidth = width * Calibration.UnitDeltaX;

            // convert to unit, then to simpson's curve
            List<float> distances = new List<float>();
            List<float> pressureGradients = new List<float>();
            // Starting both maxima at float.MinValue guarantees the first point sets them.
            float maxDmx = float.MinValue;
            float maxDf = float.MinValue;
            // Builds two parallel lists, one calibrated value and one pressure gradient per point,
            // tracking the peak of each on the way.
            foreach (PointF pt in Points)
            {
                // convert pt.Y to ValueType
                float dmx = Math.Abs((pt.Y - Points[0].Y) * Calibration.UnitDeltaY);
                distances.Add(dmx);
                // Get the max dmx
                if (dmx > maxDmx)
                {
                    maxDmx = dmx;
                }
                // convert to pressure gradient
                float adf = dmx / 100.0f;
                // Dividing by 100 turns centimetres per second into metres per second, and 4 × v²
                // is the simplified Bernoulli gradient in mmHg. Example: 200 cm/s gives 2 m/s and
                // 4 × 2² = 16.
                float dpg = 4.0f * (adf * adf);
                pressureGradients.Add(dpg);
                if (dpg > maxDf)
                {
                    maxDf = dpg;
                }
            }
            

            valueMaxVelocity = maxDmx;
            pressureMaxVelocity = maxDf;

            // apply calculation
            float width_3n = localWidth / Points.Count;
            // Simpson-style weighting: the first and last values count once, odd-indexed inner
            // values four times and even-indexed inner values twice. The weighted sum times
            // width_3n / 3 is the integral. Example: values 0, 10, 0 give 40, and with width 1.0
            // over 3 points, (1.0 / 3) / 3 × 40 ≈ 4.44.
            float low = distances[0];
            for (int i = 1; i < distances.Count - 1; i++)
            {
                low += distances[i] * (i % 2 == 0 ? 2 : 4);
            }
            low += distances[distances.Count - 1];
            integral = width_3n / 3 * low;

            // Calculate mean velocity
            float sum = 0f;
            distances.ForEach(distance => { sum += distance; });
            // The mean is a plain average over the points, not weighted by their spacing, so it
            // depends on how densely each part of the trace was drawn.
            valueMeanVelocity = sum / distances.Count;

            // Calculate mean pressure gradient
            sum = 0f;
            pressureGradients.ForEach(dpg => { sum += dpg; });
            // The mean gradient is the average of the per-point gradients, not the gradient of the
            // mean velocity.
            pressureMeanVelocity = sum / pressureGradients.Count;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Builds its own polyline from all points instead of calling GetDrawingPath, then anchors
        /// the text at the bounds' top-right corner.
        /// </summary>
        public override PointF GetTextAnchor()
        {
            GraphicsPath path = new GraphicsPath();
            path.AddLines(Points.ToArray());
            RectangleF bounds = path.GetBounds();
            // Put at top right of graph bounds
            return new PointF(bounds.Right, bounds.Top);
        }

        /// <summary>
        /// Returns a fresh trace whose measurement cache is empty.
        /// </summary>
        protected override Annotation CreateClone()
		{
            return new AnnotationMeasureGraph();
        }
        #endregion
	}
}
