/*
 * Computes region-of-interest statistics from a DICOM frame's pixel values, either at a single
 * point or over a GraphicsPath. Both paths fetch the frame buffer and read values through the
 * image's GetPixelValue. The path version scans the path's bounding box, keeps pixels inside the
 * region that pass a filter, and accumulates a sum, sum of squares, maximum and sorted list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Meltavex.Libraries.Dicom
{
    public class ROICalculation
    {
        public float Sum;
        public float Max;
        public float Average;
        public float Median;
        public float StdDev;
        public int Count;
        public float Area;
        public float Thickness;
        public bool Calculated;

        /// <summary>
        /// Area times slice thickness. For example, an area of 100 and a thickness of 2 give 200.
        /// </summary>
        public float Volume { get { return Area * Thickness; } }

        public string RoiString
        {
            get
            {
                // Since stdDev and Median are 0 for single point ROI,
                // only display the average value
                if (Count == 1)
                    return "ROI " + Average.ToString("F1");
                else
                    return String.Format("avg {0}\ndev {1}\nmax {2}\nmedian {3}",
                        Average.ToString("F2"), StdDev.ToString("F2"),
                        Max.ToString("F2"), Median.ToString("F2"));
            }
        }

        /// <summary>
        /// Truncates the point to integer pixel coordinates and reads one value. Sum, Max, Median
        /// and Area keep their defaults.
        /// </summary>
        public static ROICalculation Compute(PointF point, DicomImage image, int frameNumber)
        {
            var result = new ROICalculation();

            // A null image returns an empty result with Calculated still false.
            if (image == null)
                return result;

            var pixelData = image.GetPixelDataBuffer(frameNumber, false);

            result.Average = image.GetPixelValue(pixelData, (int)point.X, (int)point.Y);

            result.StdDev = 0f;
            result.Count = 1;
            result.Calculated = true;

            return result;
        }

        public static ROICalculation Compute(GraphicsPath path, DicomImage image, int frameNumber)
        {
            // This filter accepts every value.
            return Compute(path, image, frameNumber, i => true);
        }

        public static ROICalculation Compute(GraphicsPath path, DicomImage image, int frameNumber, Predicate<int> valueFilter)
        {
            var result = new ROICalculation();

            if (image == null || path == null)
                return result;

            //Loop through each pixel in the cropping rectangle to determine
            //  a count, max and a sum
            var count = 0; float sum = 0, sumSquared = 0, max = 0;
            var bounds = path.GetBounds();
            // Grows the box by one pixel on each side, so edge pixels are not lost when the bounds
            // are truncated to ints below.
            bounds.Inflate(1f, 1f);

            var region = new Region(path);
            var pixelData = image.GetPixelDataBuffer(frameNumber, false);

            var voiValueList = new List<int>(path.PointCount);

            for (int i = (int)(bounds.Left); i < (int)(bounds.Right); ++i)
            for (int j = (int)(bounds.Top); j < (int)(bounds.Bottom); ++j)
                if (region.IsVisible(new Point(i, j)))
                {
                    var voiValue = image.GetPixelValue(pixelData, i, j);
                    if (valueFilter(voiValue))
                    {
                        sum += voiValue;
                        sumSquared += (voiValue * voiValue);
                        max = Math.Max(max, voiValue);
                        ++count;

                        voiValueList.Add(voiValue);
                    }
                }

            // Sorting is needed for the median lookup below.
            voiValueList.Sort();

            // If no pixel is inside the region and passes the filter, the result stays default
            // with Calculated false.
            if (count > 0)
            {
                // For an even count this takes the upper middle value: for sorted values 1,2,3,4,
                // index 2 gives 3.
                result.Median = voiValueList[voiValueList.Count / 2];

                result.Sum = sum;
                result.Max = max;
                result.Count = count;
                result.Average = sum / count;
                // Population deviation as sqrt(mean of squares minus squared mean). For values 2
                // and 4: 20/2 = 10, 10 - 9 = 1, sqrt = 1.
                result.StdDev = (float)Math.Sqrt((sumSquared / count) - (result.Average * result.Average));
                // Area is the pixel count times both pixel spacings, so it is in squared spacing
                // units.
                result.Area = result.Count * image.PixelSpacingX * image.PixelSpacingY;
                result.Thickness = image.SliceThickness;
                result.Calculated = true;
            }

            return result;
        }
    }
}
