/*
 * Traces a curve from pointer drags and derives measurements from it, adding Doppler-style results
 * when calibration is velocity over time. With a reference point and those units, both ends of the
 * curve are joined to the baseline: AddPoint inserts a baseline point before the first sample, and
 * LastPoint appends one under the last. GetMeasurements runs AnalyzeCurve once the curve is
 * complete and keeps the results in Measurements. GetText shows only some of them, and saving
 * stores the path with that text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    [System.Xml.Serialization.XmlType("SerializedAnnotationMeasureGraph")]
    public class AnnotationMeasureGraph : AnnotationPath, IAnnotationText
    {
        /// <summary>
        /// Null until the first call made with Complete set, then reused; nothing here clears it.
        /// </summary>
        FindingMeasurement[] Measurements;

		protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
		{
			if (IsValid())
			{
                annotationStore.StorePath(GetDrawingPath(), false);
                annotationStore.StoreText(new SimpleText() { Text = GetText(), AnchorPoint = GetTextAnchor(), LinkAnchorPointAndText = false });
			}
		}

		protected override GraphicsPath ConstructDrawingPath()
        {
            GraphicsPath mayPath = new GraphicsPath();
            if (Points.Count > 1)
            {
                mayPath.AddLines(Points.ToArray());
            }
            return mayPath;
        }

        public override void DragPoint(PointF newPt)
        {
            // Every drag position is appended as a curve point, and GetMaxPoints sets the limit at
            // int.MaxValue.
            AddPoint(newPt);
        }

        protected override int GetMaxPoints()
        {
            return int.MaxValue;
        }

        public override void AddPoint(PointF newPt)
        {
            base.AddPoint(newPt);
            if (Points.Count == 1)
            {
                if (Calibration.HasReferencePoint && 
                    Calibration.UnitTypeY == UnitType.CentimetersPerSecond && 
                    Calibration.UnitTypeX == UnitType.Seconds)
                {
                    // The baseline lies at the reference point's Y offset by the calibration
                    // bounds. A first point off it gets a baseline point at the same X inserted
                    // ahead of it. With baseline 200, a first point at (40,120) leaves the points
                    // as (40,200) then (40,120).
                    if (newPt.Y != Calibration.ReferencePoint.Y + Calibration.Bounds.Y)
                    {
                        Points.Insert(0, new PointF(newPt.X, Calibration.ReferencePoint.Y + Calibration.Bounds.Y));
                    }
                }
            }
        }

        public override void LastPoint(PointF newPt)
        {
            base.LastPoint(newPt);
            if (Points.Count > 1 &&
                Calibration.HasReferencePoint &&
                Calibration.UnitTypeY == UnitType.CentimetersPerSecond &&
                Calibration.UnitTypeX == UnitType.Seconds)
            {
                // Drops the curve back to the baseline under the final X. It uses the base
                // AddPoint, so the override above does not run.
                if (newPt.Y != Calibration.ReferencePoint.Y + Calibration.Bounds.Y)
                {
                    base.AddPoint(new PointF(newPt.X, Calibration.ReferencePoint.Y + Calibration.Bounds.Y));
                }
            }
        }

        protected override FindingMeasurement[] GetMeasurements()
        {
            List<FindingMeasurement> list = new List<FindingMeasurement>(base.GetMeasurements());
            if (Complete)
            {
                if (Measurements == null)
                {
                    float area, maximumValue, meanValue, maxPressure, meanPressure;
                    PointF start = Points[0];
                    PointF end = Points[Points.Count - 1];
                    AnalyzeCurve(out area, out maximumValue, out meanValue, out maxPressure, out meanPressure);
                    list.Add(new FindingMeasurement() { Type = "MaxY", Name = "Max", Value = maximumValue, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeY)}); 
                    list.Add(new FindingMeasurement() { Type = "MeanY", Name = "Mean", Value = meanValue, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeY)}); 
                    if (Calibration.HasReferencePoint)
                    {
                        // Start and end positions are given relative to the baseline origin
                        // (reference point plus bounds offset), scaled by the unit deltas.
                        list.Add(new FindingMeasurement() { Type = "StartX", Value = (start.X - (Calibration.ReferencePoint.X + Calibration.Bounds.X)) * Calibration.UnitDeltaX, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeX)}); 
                        list.Add(new FindingMeasurement() { Type = "StartY", Value = (start.Y - (Calibration.ReferencePoint.Y + Calibration.Bounds.Y)) * Calibration.UnitDeltaY, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeY)}); 
                        list.Add(new FindingMeasurement() { Type = "EndX", Value = (end.X - (Calibration.ReferencePoint.X + Calibration.Bounds.X)) * Calibration.UnitDeltaX, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeX)}); 
                        list.Add(new FindingMeasurement() { Type = "EndY", Value = (end.Y - (Calibration.ReferencePoint.Y + Calibration.Bounds.Y)) * Calibration.UnitDeltaY, UnitType = UnitTypeNames.GetName(Calibration.UnitTypeY)});
                    }
                    // For velocity over time, the integral is a distance (VTI, in centimeters),
                    // and peak and mean give pressure gradients in mmHg; otherwise it is a plain
                    // integral with unknown unit.
                    if (Calibration.UnitTypeY == UnitType.CentimetersPerSecond && Calibration.UnitTypeX == UnitType.Seconds)
                    {
                        list.Add(new FindingMeasurement() { Type = "Integral", Name = "VTI", Value = area, UnitType = UnitTypeNames.GetName(UnitType.Centimeters)}); 
                        list.Add(new FindingMeasurement() { Type = "MaxY Derived", Name = "Max PG", Value = maxPressure, UnitType = UnitTypeNames.GetName(UnitType.MillimetersOfMercury)}); 
                        list.Add(new FindingMeasurement() { Type = "MeanY Derived", Name = "Mean PG", Value = meanPressure, UnitType = UnitTypeNames.GetName(UnitType.MillimetersOfMercury)});
                    }
                    else
                    {
                        list.Add(new FindingMeasurement() { Type = "Integral", Name = "Integral", Value = area, UnitType = UnitTypeNames.GetName(UnitType.Unknown)});
                    }                       
                    // Absolute differences between the first and last points, scaled by the unit
                    // deltas.
                    list.Add(new FindingMeasurement() { Type = "DeltaX", Value = Math.Abs((start.X - end.X) * Calibration.UnitDeltaX), UnitType = UnitTypeNames.GetName(Calibration.UnitTypeX)}); 
                    list.Add(new FindingMeasurement() { Type = "DeltaY", Value = Math.Abs((start.Y - end.Y) * Calibration.UnitDeltaY), UnitType = UnitTypeNames.GetName(Calibration.UnitTypeY)});
                    Measurements = list.ToArray();
                }
                return Measurements;
            }
            return list.ToArray();
        }

        public override string GetText()
        {
            StringBuilder builder = new StringBuilder();
            foreach (FindingMeasurement measurement in GetMeasurements())
            {
                // Start, end and DeltaY values stay in the measurements but are not shown; DeltaX
                // is shown, prefixed by T, only when X is in seconds.
                switch (measurement.Type)
                {
                    case "StartX":
                    case "StartY":
                    case "EndX":
                    case "EndY":
                    case "DeltaY":
                        break;
                    case "DeltaX":
                        if (Calibration.UnitTypeX == UnitType.Seconds)
                        {
                            builder.AppendLine(string.Format("T: {0}", measurement.ToString()));
                        }
                        break;
                    default:
                        builder.AppendLine(measurement.ToString());
                        break;
                }               
            }
            return builder.ToString();
        }

        /// <summary>
        /// Needs at least one point. Points sharing an X collapse into one value, kept in the order
        /// each X first appears. Each value holds the largest absolute Y distance from the first
        /// point, scaled by UnitDeltaY. The peak value and peak pressure are taken over these
        /// values.
        /// </summary>
        void AnalyzeCurve(out float area, out float maxValue, out float meanValue, out float maxPressure, out float meanPressure)
        {
            PointF start = Points[0];
            PointF end = Points[Points.Count - 1];

            List<CurveAnalysisValue> points = new List<CurveAnalysisValue>();
            float maxVal = float.MinValue;
            float maxPress = float.MinValue;
            foreach (PointF point in Points)
            {
                CurveAnalysisValue value;
                if (points.Exists(delegate(CurveAnalysisValue item) { return item.X == point.X; }))
                {
                    value = points.Find(delegate(CurveAnalysisValue item) { return item.X == point.X; });
                }
                else
                {
                    value = new CurveAnalysisValue();
                    value.X = point.X;
                    points.Add(value);
                }
                //get abs value of relative Y
                value.Y = Math.Abs((point.Y - start.Y) * Calibration.UnitDeltaY);
                if (value.Value > maxVal)
                {
                    maxVal = value.Value;
                }
                if (value.Pressure > maxPress)
                {
                    maxPress = value.Pressure;
                }
            }
            maxValue = maxVal;
            maxPressure = maxPress;
            // The step is the calibrated X span divided by the number of distinct X values; the
            // area takes the sign of end.X minus start.X.
            float distance = (end.X - start.X) * Calibration.UnitDeltaX / points.Count;
            //simpson's rule
            float result = points[0].Value;
            float resultTotal = points[0].Value;
            float resultPressure = points[0].Pressure;
            for (int i = 1; i < points.Count - 1; i++)
            {
                result += points[i].Value * ((i % 2 == 0) ? 2 : 4);
                resultTotal += points[i].Value;
                resultPressure += points[i].Pressure;
            }
            result += points[points.Count - 1].Value;

            area = (distance / 3) * result;
            resultTotal += points[points.Count - 1].Value;
            resultPressure += points[points.Count - 1].Pressure;

            meanValue = 0f;
            meanPressure = 0f;
            // The mean value is the area over the calibrated span, about 4.44 in that example, and
            // a zero span leaves it 0. The mean pressure is a plain average over the distinct X
            // values.
            if (end.X - start.X != 0)
            {
                meanValue = area / ((end.X - start.X) * Calibration.UnitDeltaX);
            }
            meanPressure = resultPressure / points.Count;
        }

        public override PointF GetTextAnchor()
        {
            // Top-right corner of the points' bounding box.
            GraphicsPath mayPath = new GraphicsPath();
            mayPath.AddLines(Points.ToArray());
            RectangleF bounds = mayPath.GetBounds();
            return new PointF(bounds.Right, bounds.Top);
        }

        protected override Annotation CreateClone()
        {
            return new AnnotationMeasureGraph();
        }

        /// <summary>
        /// One distinct X on the curve. Setting Y only raises the stored maximum, which starts at
        /// 0, so Value is the largest Y assigned.
        /// </summary>
        class CurveAnalysisValue
        {
            float _maxY;
            public float X;
            public float Y
            {
                set
                {
                    if (_maxY < value)
                    {
                        _maxY = value;
                    }
                }
            }

            public float Value
            {
                get
                {
                    return _maxY;
                }
            }

            public float Pressure
            {
                get
                {
                    // Pressure is 4·v² with v = Value/100, turning centimeters per second into
                    // meters per second as in the simplified Bernoulli relation: 200 cm/s gives
                    // 16.
                    float vel = Value / 100;
                    return 4 * (vel * vel);
                }
            }
        }
    }
}
