/*
 * Measures a closed polygon: its area by counting pixel positions inside the outline, and its
 * perimeter when both axes share one unit. The results are computed once the polygon is complete
 * and then kept in Measurements. GetText lists them one per line, and saving stores that text with
 * the outline. Points can only be added while both calibration axes are in centimeters or
 * millimeters.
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
    [System.Xml.Serialization.XmlType("SerializedAnnotationMeasureArea")]
    public class AnnotationMeasureArea : AnnotationPolygon, IAnnotationText
    {
        /// <summary>
        /// Null until the first call made with Complete set; after that the array is returned as
        /// is, and nothing here clears it.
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

        protected override FindingMeasurement[] GetMeasurements()
        {
            List<FindingMeasurement> list = new List<FindingMeasurement>(base.GetMeasurements());
            if (Complete)
            {
                if (Measurements == null)
                {
                    int m_nPixels = 0;
                    GraphicsPath mayPath = GetDrawingPath();
                    RectangleF bounds = mayPath.GetBounds();
                    // Widening the bounds by one on each side puts edge positions inside the scan;
                    // each integer point the region contains counts as one pixel.
                    bounds.Inflate(1, 1);
                    using (Region mobjMaybe = new Region(mayPath))
                    {
                        for (int num = (int)bounds.Left; num < (int)bounds.Right; num++)
                        {
                            for (int num2 = (int)bounds.Top; num2 < (int)bounds.Bottom; num2++)
                            {
                                Point poMaybe = new Point(num, num2);
                                if (mobjMaybe.IsVisible(poMaybe))
                                {
                                    m_nPixels++;
                                }
                            }
                        }
                    }
                    // Pixel count times the size of one pixel: 100 pixels at 0.1 by 0.1 mm give 1
                    // mm², named after the Y unit squared.
                    float area = m_nPixels * Calibration.UnitDeltaX * Calibration.UnitDeltaY;
                    list.Add(new FindingMeasurement() { Type = "Area", Name = "Area", Value = area, UnitType = UnitTypeNames.GetNameSquared(Calibration.UnitTypeY)});

                    UnitType areaType = Calibration.UnitTypeX;
                    UnitType circumferenceType = Calibration.UnitTypeY;
                    // The perimeter is only added when both axes use the same unit.
                    if (areaType == circumferenceType)
                    {
                        PointF[] points = mayPath.PathPoints;
                        double circumference = 0.0;
                        RegionalCalibration cal = Calibration;
                        // Sums each segment between consecutive path points, then adds the closing
                        // segment from the last point back to the first.
                        for (int i = 1; i < mayPath.PointCount; i++)
                        {
                            
                            double distance = Math.Abs(CalculateDistance(points[i - 1], points[i], cal.UnitDeltaX, cal.UnitDeltaY));
                            circumference += distance;                           
                        }
                        circumference += Math.Abs(CalculateDistance(points[mayPath.PointCount - 1], points[0], cal.UnitDeltaX, cal.UnitDeltaY));

                        list.Add(new FindingMeasurement() { Type = "Circumference", Name = "Circ", Value = circumference, UnitType = UnitTypeNames.GetName(areaType) });
                    }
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
                // One line per measurement, using FindingMeasurement's own ToString.
                builder.AppendLine(measurement.ToString());
            }
            return builder.ToString();
        }

        public override void AddPoint(PointF newPt)
        {
            // The base call adds the point before the unit check, so the point stays in Points
            // when the exception is thrown.
            base.AddPoint(newPt);
            if ((Calibration.UnitTypeX != UnitType.Centimeters && Calibration.UnitTypeX != UnitType.Millimeters) || (Calibration.UnitTypeY != UnitType.Centimeters && Calibration.UnitTypeY != UnitType.Millimeters))
            {
                throw new InvalidOperationException(string.Format("Unable to measure volume when units do not measure distance. Units X: {0} Units Y: {1}",
                    UnitTypeNames.GetName(Calibration.UnitTypeX), UnitTypeNames.GetName(Calibration.UnitTypeY)));
            }
        }

        protected override Annotation CreateClone()
        {
            return new AnnotationMeasureArea();
        }
    }
}
