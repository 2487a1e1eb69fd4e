/*
 * Checks how Histogram fills its bins and computes the mean and the sample standard deviation, and
 * how it places values outside its range.
 */
using Meltavex.Pacs.ViewerDicomImaging;
using Xunit;

namespace Meltavex.Tests.ViewerDicomImaging
{
    public class HistogramTests
    {
        [Fact]
        public void PixelValuesGiveBinsMeanAndSampleDeviation()
        {
            var histogram = new Histogram(10, 0, 100);
            foreach (var value in new float[] { 10, 20, 30, 40 })
                histogram.AddPixelValue(value);

            Assert.Equal(new uint[] { 0, 1, 1, 1, 1, 0, 0, 0, 0, 0 }, histogram.Bins);
            Assert.Equal(25f, histogram.Average);
            // The deviations -15, -5, 5 and 15 square to a sum of 500. The square root of 500/3
            // gives 12.9099, while dividing by 4 would give 11.18.
            Assert.Equal(12.9099f, histogram.StDev, 3);
        }

        [Fact]
        public void ValuesOutsideTheRangeFallIntoTheEndBins()
        {
            var histogram = new Histogram(4, 0, 100);
            histogram.AddPixelValue(-50);
            histogram.AddPixelValue(250);

            // With four bins of width 25, -50 goes into bin 0 and 250 goes into bin 3.
            Assert.Equal(new uint[] { 1, 0, 0, 1 }, histogram.Bins);
            Assert.Equal(2u, histogram.Samples);
        }
    }
}
