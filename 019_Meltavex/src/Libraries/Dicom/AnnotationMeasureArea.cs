/*
 * Measures a closed polygon annotation. Once the shape is complete, it counts the whole pixels
 * that fall inside the drawing path and scales that count by the calibrated pixel size to give an
 * area. When both axes share one unit, it also sums the edge lengths to give a circumference. The
 * results are appended to the base measurements and cached in a field. GetText turns them into one
 * line each, and the save step stores that text next to the outline. AddPoint rejects calibrations
 * whose axes are not in centimetres or millimetres.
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
    [XmlType("SerializedAnnotationMeasureArea")]
    public class AnnotationMeasureArea : AnnotationPolygon, IAnnotationText
    {
        #region Private Fields
        /// <summary>
        /// Holds the finished measurement list once the polygon is complete. GetMeasurements fills
        /// it on the first call after completion and returns it unchanged on later calls while
        /// Complete stays set.
        /// </summary>
        private FindingMeasurement[] mFindingMeasurements;
        #endregion

        #region Public Properties
        #endregion

        #region Public Functions
        #endregion

        #region Protected Functions

        /// <summary>
        /// Nothing is written unless the annotation is valid. Otherwise the outline path goes
        /// first, then one text block holding every measurement line at the text anchor.
        /// </summary>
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
            List<FindingMeasurement> measurements = new List<FindingMeasurement>(base.GetMeasurements());
            if (Complete)
            {
                if (mFindingMeasurements == null)
                {
                    int pixels = 0;

                    GraphicsPath path = GetDrawingPath();
                    RectangleF bounds = path.GetBounds();
                    // Growing the box by one pixel on each side keeps pixels on the fractional
                    // edges of the bounds inside the scan. For bounds from 10.4 to 20.6, the
                    // inflated box runs from 9.4 to 21.6, so the loop visits columns 9 through 20.
                    bounds.Inflate(1, 1);
                    Region region = new Region(path);

                    // Each integer point inside the region counts as one pixel, so the area is a
                    // pixel count rather than the exact geometric area of the outline.
                    for (int i = (int)bounds.Left; i < (int)bounds.Right; i++)
                    {
                        for (int j = (int)bounds.Top; j < (int)bounds.Bottom; j++)
                        {
                            Point point = new Point(i, j);
                            if (region.IsVisible(point))
                            {
                                pixels++;
                            }
                        }
                    }

                    // Example: 400 pixels with UnitDeltaX and UnitDeltaY both 0.1 give 400 × 0.1 ×
                    // 0.1 = 4 square units. The unit label is taken from the Y axis only.
                    float area = pixels * Calibration.UnitDeltaX * Calibration.UnitDeltaY;
                    measurements.Add(new FindingMeasurement { Type = "Area", Name = "Area", Value = area, UnitType = UnitTypeNames.GetNameSquared(Calibration.UnitTypeY) });

                    UnitType unitTypeX = Calibration.UnitTypeX;
                    UnitType unitTypeY = Calibration.UnitTypeY;

                    // Edge lengths only make sense when both axes use the same unit, so with mixed
                    // units no circumference entry is added.
                    if (unitTypeX == unitTypeY)
                    {
                        // conversion calibration units
                        PointF[] points = path.PathPoints;
                        double circumference = 0;
                        RegionalCalibration regionalCalibration = Calibration;
                        // Sums consecutive segments along the path. The closing segment from the
                        // last point back to the first is added after the loop.
                        for (int i = 1; i < path.PointCount; i++)
                        {
                            double distance = Math.Abs(CalculateDistance(points[i - 1], points[i], regionalCalibration.UnitDeltaX, regionalCalibration.UnitDeltaY));
                            circumference += distance;
                        }
                        // Connect first and last point
                        circumference += Math.Abs(CalculateDistance(points[path.PointCount - 1], points[0], regionalCalibration.UnitDeltaX, regionalCalibration.UnitDeltaY));
                        measurements.Add(new FindingMeasurement { Type = "Circumference", Name = "Circ", Value = circumference, UnitType = UnitTypeNames.GetName(unitTypeX) });
                    }

                    mFindingMeasurements = measurements.ToArray();

                }
                return mFindingMeasurements;
            }

            // While the shape is incomplete, only the base measurements are returned and nothing
            // is cached.
            return measurements.ToArray();

        }
        public override string GetText()
        {
            StringBuilder builder = new StringBuilder();
            foreach (FindingMeasurement measurement in GetMeasurements())
            {
                builder.AppendLine(measurement.ToString());
            }
            return builder.ToString();
        }

        /// <summary>
        /// The point is added before the unit check, so a point that triggers the exception is
        /// already in the list when it is thrown.
        /// </summary>
        public override void AddPoint(PointF newPt)
        {
            base.AddPoint(newPt);

            // check that it's a distance measurement
            if (((Calibration.UnitTypeX != UnitType.Centimeters) && (Calibration.UnitTypeX != UnitType.Millimeters))
                || ((Calibration.UnitTypeY != UnitType.Centimeters) && (Calibration.UnitTypeY != UnitType.Millimeters)))
            {
                throw new System.InvalidOperationException(string.Format("Unable to measure volume when units do not measure distance. Units X: {0} Units Y: {1}",
                                                                           UnitTypeNames.GetName(Calibration.UnitTypeX),
                                                                           UnitTypeNames.GetName(Calibration.UnitTypeY)));
            }
        }
		
        /// <summary>
        /// The new instance starts with an empty measurement cache.
        /// </summary>
        protected override Annotation CreateClone()
		{
            return new AnnotationMeasureArea();
        }
        #endregion
    }
}
