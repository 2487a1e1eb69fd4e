/*
 * Computes pixel statistics for a region of interest on one frame of a DICOM image. The region can
 * be a single point, a closed path, or, for flow, a path over a phase image with an optional
 * magnitude image and exclusion paths. The path methods scan the integer pixels of the path's
 * widened bounding box that fall in the path region, accumulate counts, sums and extremes, and
 * fill a fresh ROICalculation. Calculated stays false when input is missing or no pixel qualifies,
 * so callers check it before reading results. GetRoiString formats the chosen statistics for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using Meltavex.Pacs.Documents;
using System.Drawing.Drawing2D;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class ROICalculation
    {
        /// <summary>
        /// Public fields filled by the Compute methods; any field a method does not set keeps its
        /// default. SUV, Weight, Dosage and Val are not set by any method here.
        /// </summary>
        public float Sum;
        public float Max;
        public float Min;
        public float PosAvg;
        public float NegAvg;
        public float PosPercent;
        public float NegPercent;
        public float FrameMin;
        public float FrameMax;
        public float Average;
        public float Median;
        public float StdDev;
        public float SUV;
        public float Area;
        public float Thickness;
        public int Count;
        public bool Calculated;
        public bool PT;

        public float Weight;
        public float Dosage;
        public float Val;
        public Histogram Histogram;

        /// <summary>
        /// Area times Thickness. It is zero for results whose method leaves Thickness unset, such
        /// as the flow overloads that take a magnitude image.
        /// </summary>
        public float Volume
        {
            get
            {
                return Area * Thickness;
            }
        }
        
        /// <summary>
        /// A single-pixel result gives only "ROI " and the average to one decimal. Otherwise each
        /// selected flag adds a newline-prefixed line in the fixed order avg, dev, max, median,
        /// min. For example, Average|Max with 12.5 and 40 gives "avg 12.50\nmax 40.00".
        /// </summary>
        public string GetRoiString(RoiStat stats)
        {
            if(Count == 1)
            {
                return "ROI "+ Average.ToString("F1");
            }

            StringBuilder sb = new StringBuilder();

            if((stats& RoiStat.Average) != 0)
            {
                sb.Append(string.Format("\navg {0}", Average.ToString("F2")));
            }

            if ((stats & RoiStat.StDev) != 0)
            {
                sb.Append(string.Format("\ndev {0}", StdDev.ToString("F2")));
            }
            if ((stats & RoiStat.Max) != 0)
            {
                sb.Append(string.Format("\nmax {0}", Max.ToString("F2")));
            }
            if ((stats & RoiStat.Median) != 0)
            {
                sb.Append(string.Format("\nmedian {0}", Median.ToString("F2")));
            }
            if ((stats & RoiStat.Min) != 0)
            {
                sb.Append(string.Format("\nmin {0}", Min.ToString("F2")));
            }
            // Strips the leading newline only when something was appended, so no selected flags
            // gives an empty string.
            if (sb.Length > 1)
            {
                sb.Remove(0, 1);
            }
            return sb.ToString();
        }

        /// <summary>
        /// A null image or a point outside the image returns an uncalculated result. Compressed
        /// frames are decompressed first, and the raw buffer is used when that returns null.
        /// </summary>
        public static ROICalculation Compute(PointF point, ImageDicomFileDocumentViewModel image, int frameNumber)
        {
            var roiObj = new ROICalculation();
            
            if(image == null || point.X < 0 || point.X >= image.Width || point.Y < 0 || point.Y >= image.Height)
            {
                return roiObj;
            }
            
            byte[] pixels = null;
            if (image.Compressed)
            {
                bool temp;
                pixels = image.GetPixelData(frameNumber).DecompressFrame(out temp);
            }
            if(pixels == null)
            {
                pixels = image.GetPixelData(frameNumber).GetPixelDataBuffer();
            }
            
            // Coordinates are truncated, so (3.7, 5.2) reads pixel (3, 5).
            roiObj.Average = image.GetPixelValue(pixels, (int)point.X, (int)point.Y);
            roiObj.StdDev = 0;
            roiObj.Count = 1;
            roiObj.Calculated = true;
            return roiObj;
            
        }
        
        public static ROICalculation Compute(GraphicsPath path, ImageDicomFileDocumentViewModel image, int frameNumber)
        {
            return Compute(path, image, frameNumber, (float pixelValue) => true);
        }

        /// <summary>
        /// The path bounds are grown by one pixel per side and clipped to the image, then each
        /// integer point is tested against the path region. Left and top edges are inclusive and
        /// right and bottom exclusive, and only pixels that pass valueFilter count.
        /// </summary>
        public static ROICalculation Compute(GraphicsPath path, ImageDicomFileDocumentViewModel image, int frameNumber, Predicate<float> valueFilter)
        {
            var result = new ROICalculation();
            if (image == null || path == null)
            {
                return result;
            }
            int Count = 0;
            float Sum = 0.0f;
            float SumSquared = 0.0f;
            float Max = float.MinValue;
            float Min = float.MaxValue;

            var bounds = path.GetBounds();
            bounds.Inflate(1, 1);
            bounds = RectangleF.Intersect(bounds, new RectangleF(0, 0, image.Width, image.Height));

            var region = new Region(path);
            
            byte[] pixels = null;
            if (image.Compressed)
            {
                bool temp;
                pixels = image.GetPixelData(frameNumber).DecompressFrame(out temp);
            }
            if (pixels == null)
            {
                pixels = image.GetPixelData(frameNumber).GetPixelDataBuffer();
            }

            // The path's point count is only a starting capacity; the list grows as pixels are
            // added.
            var pixelValues = new List<int>(path.PointCount);

            for (int i = (int)bounds.Left; i < (int)bounds.Right; i++)
            {
                for (int j = (int)bounds.Top; j < (int)bounds.Bottom; j++)
                {
                    Point point = new Point(i, j);
                    if (region.IsVisible(point))
                    {
                        int value = image.GetPixelValue(pixels, i, j);
                        
                        if (!valueFilter(value))
                        {
                            continue;
                        }

                        Sum += value;
                        SumSquared += (float)value * value;
                        Max = Math.Max(Max, value);
                        Min = Math.Min(Min, value);
                        ++Count;

                        pixelValues.Add(value);
                    }
                }
            }

            // Median is the sorted element at Count/2, so an even count takes the upper middle
            // value: 1, 2, 3, 4 gives 3.
            pixelValues.Sort();

            if (Count > 0)
            {
                result.Median = pixelValues[pixelValues.Count / 2];
                result.Sum = Sum;
                result.Max = Max;
                result.Min = Min;
                result.Count = Count;
                result.Average = Sum / Count;
                // Population standard deviation from the float sums. For example, values 2, 4, 6
                // give 56/3 - 16 = 2.67, so the deviation is about 1.63.
                result.StdDev = (float)Math.Sqrt((SumSquared / Count) - (result.Average * result.Average));
                // Pixel count times the X and Y spacings. For example, 50 pixels at 0.5 by 0.5
                // give 12.5.
                result.Area = (float)(result.Count * image.PixelSpacingX * image.PixelSpacingY);
                result.Thickness = image.SliceThickness;
                result.Calculated = true;
            }
            return result;
        }

        /// <summary>
        /// Like the point Compute, but it sets PT for modality "PT" and reads the raw buffer
        /// without decompressing.
        /// </summary>
        public static ROICalculation ComputeForFlow(PointF point, ImageDicomFileDocumentViewModel image, int frameNumber)
        {
            var roiObj = new ROICalculation();

            if (image == null || point.X < 0 || point.X >= image.Width || point.Y < 0 || point.Y >= image.Height)
            {
                return roiObj;
            }

            if (image.Modality == "PT")
            {
                roiObj.PT = true;
            }
            else
            {
                roiObj.PT = false;
            }
            byte[] pixels = null;
            pixels = image.GetPixelData(frameNumber).GetPixelDataBuffer();

            roiObj.Average = image.GetPixelValue(pixels, (int)point.X, (int)point.Y);
            roiObj.StdDev = 0;
            roiObj.Count = 1;
            roiObj.Calculated = true;

            return roiObj;

        }

        public static ROICalculation ComputeForFlow(GraphicsPath path, ImageDicomFileDocumentViewModel image, int frameNumber)
        {
            return ComputeForFlow(path, image, frameNumber, (float pixelValue) => true);
        }

        /// <summary>
        /// Differs from Compute(path) in several ways: it includes the right and bottom edges, sums
        /// in double, splits pixels into positive and negative, and records frame extremes. Zero
        /// counts as positive here.
        /// </summary>
        public static ROICalculation ComputeForFlow(GraphicsPath path, ImageDicomFileDocumentViewModel image, int frameNumber, Predicate<float> valueFilter)
        {
            var result = new ROICalculation();
            if (image == null || path == null)
            {
                return result;
            }

            if (image.Modality == "PT")
            {
                result.PT = true;
            }
            else
            {
                result.PT = false;
            }
            int Count = 0;
            double Sum = 0.0f;
            double SumSquared = 0.0f;
            float Max = float.MinValue;
            float Min = float.MaxValue;

            float negSum = 0.0f;
            int negCount = 0;
            float posSum = 0.0f;
            int posCount = 0;
            float imageMax = float.MinValue;
            float imageMin = float.MaxValue;

            var bounds = path.GetBounds();
            bounds.Inflate(1, 1);
            bounds = RectangleF.Intersect(bounds, new RectangleF(0, 0, image.Width, image.Height));

            var region = new Region(path);

            // 100000 bins over -2000..2000, each 0.04 wide.
            result.Histogram = new Histogram(100000, -2000, 2000);

            byte[] pixels = image.GetPixelData(frameNumber).GetPixelDataBuffer();

            var pixelValues = new List<int>(path.PointCount);

            for (int i = (int)bounds.Left; i < (int)bounds.Right + 1; i++)
            {
                for (int j = (int)bounds.Top; j < (int)bounds.Bottom + 1; j++)
                {
                    Point point = new Point(i, j);

                    // FrameMin, FrameMax and the histogram take every scanned pixel, whether or
                    // not it lies inside the region.
                    float value = image.GetPixelValue(pixels, i, j);
                    imageMax = Math.Max(imageMax, value);
                    imageMin = Math.Min(imageMin, value);

                    result.Histogram.AddPixelValue(value);

                    if (region.IsVisible(point) && valueFilter(value))
                    {
                        if(value < 0)
                        {
                            negSum += value;
                            negCount++;
                        }
                        else
                        {
                            posSum += value;
                            posCount++;
                        }
                        Sum += value;
                        SumSquared += value * value;
                        Max = Math.Max(Max, value);
                        Min = Math.Min(Min, value);
                        ++Count;

                        pixelValues.Add((int)value);

                        result.Histogram.AddPixelValue(value);
                    }
                }
            }

            pixelValues.Sort();

            if (Count > 0)
            {
                result.Median = pixelValues[pixelValues.Count / 2];
                result.Sum = (float)Sum;
                result.Max = Max;
                result.Min = Min;
                // Math.Max(1, ...) leaves an average at 0 when one sign has no pixels, instead of
                // dividing by zero.
                result.PosAvg = (float)(posSum / Math.Max(1, posCount));
                result.NegAvg = (float)(negSum / Math.Max(1, negCount));
                // These are fractions, not percentages. For example, 6 positive and 4 negative
                // pixels give 0.6 and 0.4.
                result.PosPercent = (float)posCount / (float)Count;
                result.NegPercent = (float)negCount / (float)Count;
                result.FrameMax = imageMax;
                result.FrameMin = imageMin;
                result.Count = Count;
                result.Average = (float)(Sum / Count);
                result.StdDev = (float)Math.Sqrt((SumSquared / Count) - (result.Average * result.Average));
                result.Area = (float)(result.Count * image.PixelSpacingX * image.PixelSpacingY);
                result.Thickness = image.SliceThickness;
                result.Calculated = true;
            }
            return result;
        }

        /// <summary>
        /// Averages the phase/magnitude ratio over the path region. magnitudeImage is dereferenced
        /// and read at the same coordinates as the phase image. Median, StdDev and Thickness are
        /// not set.
        /// </summary>
        public static ROICalculation ComputeForFlow(GraphicsPath path, ImageDicomFileDocumentViewModel phaseImage, ImageDicomFileDocumentViewModel magnitudeImage, int frameNumber)
        {
            var result = new ROICalculation();
            if (phaseImage == null || path == null)
            {
                return result;
            }

            if (phaseImage.Modality == "PT")
            {
                result.PT = true;
            }
            else
            {
                result.PT = false;
            }
            int Count = 0;
            float Sum = 0.0f;
            float Max = float.MinValue;
            float Min = float.MaxValue;

            var bounds = path.GetBounds();
            bounds.Inflate(1, 1);
            bounds = RectangleF.Intersect(bounds, new RectangleF(0, 0, phaseImage.Width, phaseImage.Height));

            var region = new Region(path);

            result.Histogram = new Histogram(100000, -2000, 2000);

            byte[] phasePixels = phaseImage.GetPixelData(frameNumber).GetPixelDataBuffer();
            byte[] magPixels = magnitudeImage.GetPixelData(frameNumber).GetPixelDataBuffer();

            for (int i = (int)bounds.Left; i < (int)bounds.Right + 1; i++)
            {
                for (int j = (int)bounds.Top; j < (int)bounds.Bottom + 1; j++)
                {
                    Point point = new Point(i, j);

                    float phaseValue = phaseImage.GetPixelValue(phasePixels, i, j);
                    float magnitudevalue = magnitudeImage.GetPixelValue(magPixels, i, j);

                    if (region.IsVisible(point))
                    {
                        float value = phaseValue / magnitudevalue;
                        Sum += value;
                        ++Count;
                        Max = Max < value ? value : Max;
                        Min = Min > value ? value : Min;
                    }
                }
            }

            if (Count > 0)
            {
                result.Sum = Sum;
                result.Count = Count;
                result.Average = Sum / Count;
                result.Min = Min;
                result.Max = Max;
                result.Area = (float)(result.Count * phaseImage.PixelSpacingX * phaseImage.PixelSpacingY);
                result.Calculated = true;
            }
            return result;
        }

        /// <summary>
        /// A pixel counts when it lies in roiPath, lies outside the union of excludePaths, and
        /// passes valueFilter on the raw phase value; a null filter passes all. With GE_magMask the
        /// value is phase divided by magnitude, but the raw phase is kept where the magnitude's
        /// absolute value is below 0.0001.
        /// </summary>
        public static ROICalculation ComputeForFlow(GraphicsPath roiPath, List<GraphicsPath> excludePaths, ImageDicomFileDocumentViewModel phaseImage, ImageDicomFileDocumentViewModel magnitudeImage, int frameNumber, bool GE_magMask, Predicate<float> valueFilter)
        {
            var result = new ROICalculation();
            if (phaseImage == null || roiPath == null)
            {
                return result;
            }

            if (phaseImage.Modality == "PT")
            {
                result.PT = true;
            }
            else
            {
                result.PT = false;
            }

            int count = 0;
            float sum = 0.0f;
            float Max = float.MinValue;
            float Min = float.MaxValue;
            float negSum = 0.0f;
            int negCount = 0;
            float posSum = 0.0f;
            int posCount = 0;

            var bounds = roiPath.GetBounds();
            bounds.Inflate(1, 1);
            bounds = RectangleF.Intersect(bounds, new RectangleF(0, 0, phaseImage.Width, phaseImage.Height));

            var region = new Region(roiPath);

            result.Histogram = new Histogram(100000, -2000, 2000);
            Predicate<Point> goodPoint;
            if (excludePaths != null && excludePaths.Count > 0)
            {
                // The union starts from the first path and then adds every path, including the
                // first again, which leaves the region unchanged.
                var excludeReg = new Region(excludePaths[0]);

                foreach (var path in excludePaths)
                {
                    excludeReg.Union(path);
                }

                // A point inside both roiPath and an excluded path is dropped.
                goodPoint = point => !excludeReg.IsVisible(point) && region.IsVisible(point);
            }
            else
            {
                goodPoint = point => (region.IsVisible(point));
            }

            var phasePixels = phaseImage.GetPixelData(frameNumber).GetPixelDataBuffer();
            var magPixels = magnitudeImage.GetPixelData(frameNumber).GetPixelDataBuffer();

            for (int i = (int)bounds.Left; i < (int)bounds.Right + 1; i++)
            {
                for (int j = (int)bounds.Top; j < (int)bounds.Bottom + 1; j++)
                {
                    float phaseValue = phaseImage.GetPixelValue(phasePixels, i, j);
                    float magnitudevalue = magnitudeImage.GetPixelValue(magPixels, i, j);

                    Point point = new Point(i, j);
                    if (goodPoint(point) && (valueFilter == null || (valueFilter != null && valueFilter(phaseValue))))
                    {
                        float value = phaseValue;

                        if (GE_magMask)
                        {
                            if(magnitudevalue == 0 || Math.Abs(magnitudevalue) < 0.0001)
                            {
                                value = phaseValue;
                            }
                            else
                            {
                                value = phaseValue / magnitudevalue;
                            }
                        }
                        
                        // Zero values count in count and sum but in neither sign total, so the two
                        // fractions can add up to less than 1. For example, 3 positive, 1 negative
                        // and 1 zero give 0.6 and 0.2.
                        if (value < 0)
                        {
                            negSum += value;
                            negCount++;
                        }
                        else if(value > 0)
                        {
                            posSum += value;
                            posCount++;
                        }
                        sum += value;
                        ++count;
                        Max = Max < value ? value : Max;
                        Min = Min > value ? value : Min;
                    }
                }
            }

            if (count > 0)
            {
                result.Sum = sum;
                result.Count = count;
                result.PosPercent = (float)posCount / (float)count;
                result.NegPercent = (float)negCount / (float)count;
                result.Average = sum / count;
                result.Min = Min;
                result.Max = Max;
                // Unlike the other overloads, the spacing product is divided by 100. For example,
                // 200 pixels at 0.5 by 0.5 give 0.5.
                result.Area = (float)(result.Count * phaseImage.PixelSpacingX * phaseImage.PixelSpacingY / 100.0);
                // An average falls to 0 when its sign has no pixels.
                result.PosAvg = posCount > 0 ? posSum / posCount : 0;
                result.NegAvg = negCount > 0 ? negSum / negCount : 0;
                result.Calculated = true;
            }
            return result;
        }
    }
}
