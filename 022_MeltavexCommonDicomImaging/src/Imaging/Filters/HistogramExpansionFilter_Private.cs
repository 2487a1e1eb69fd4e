namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System;
  using Meltavex.Common.DicomImaging.Imaging.Analysis;

  /// <summary>
  /// The filter's work: the values that hold the middle Range percent of the pixels are
  /// stretched linearly over the whole sample range (half of the rest is clipped at each end).
  /// </summary>
  public partial class HistogramExpansionFilter
  {
    public override PixelDataStream Apply(PixelDataStream stream)
    {
      if (stream == null)
      {
        throw new ArgumentNullException("stream");
      }
      if (stream.PixelDataInfo.PixelDataFormat != PixelDataFormat.Format8bppGrayScale &&
        stream.PixelDataInfo.PixelDataFormat != PixelDataFormat.Format16bppGrayScale)
      {
        return stream;
      }

      int low, high;
      using (Histogram histogram = new Histogram(stream))
      {
        HistogramBinCollection bins = histogram.GetChannelHistogram(0);
        double cut = bins.Count * (100 - this.range) / 200d;
        low = FindValue(bins, cut, bins.SmallestStoredValue, 1);
        high = FindValue(bins, cut, bins.LargestStoredValue, -1);
      }
      int minimum = stream.PixelDataInfo.MinimumSampleValue;
      int maximum = stream.PixelDataInfo.MaximumSampleValue;
      double scale = high > low ? (maximum - minimum) / (double)(high - low) : 1;
      return GrayscaleSamples.Transform(stream, (int)stream.PixelDataInfo.BitsAllocated / 8, stream.PixelDataInfo.Signed,
        v => minimum + (int)Math.Round((v - low) * scale), minimum, maximum);
    }

    /// <summary>
    /// Walks the bins from start in direction step until more than count pixels are passed.
    /// </summary>
    private static int FindValue(HistogramBinCollection bins, double count, int start, int step)
    {
      double passed = 0;
      int value = start;
      while (value >= bins.SmallestStoredValue && value <= bins.LargestStoredValue)
      {
        passed += bins[value].Count;
        if (passed > count)
          break;
        value += step;
      }
      return value;
    }
  }
}
