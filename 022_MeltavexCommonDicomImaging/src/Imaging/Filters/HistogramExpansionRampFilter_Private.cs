namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System;
  using Meltavex.Common.DicomImaging.Imaging.Analysis;

  /// <summary>
  /// The filter's work: each sample is mapped through the ramped cumulative histogram
  /// (ExpandSourceBins) onto the sample range, mirrored when the slope sign flips the plot; a
  /// slope sign of 0 leaves the stream as it is.
  /// </summary>
  public partial class HistogramExpansionRampFilter
  {
    public override PixelDataStream Apply(PixelDataStream stream)
    {
      if (stream == null)
      {
        throw new ArgumentNullException("stream");
      }
      if (this.slopeSignField == 0 ||
        (stream.PixelDataInfo.PixelDataFormat != PixelDataFormat.Format8bppGrayScale &&
        stream.PixelDataInfo.PixelDataFormat != PixelDataFormat.Format16bppGrayScale))
      {
        return stream;
      }

      HistogramBinCollection ramp;
      using (Histogram histogram = new Histogram(stream))
      {
        ramp = ExpandSourceBins(histogram.GetChannelHistogram(0));
      }
      int minimum = stream.PixelDataInfo.MinimumSampleValue;
      int maximum = stream.PixelDataInfo.MaximumSampleValue;
      double total = Math.Max(1, ramp[ramp.MaximumBinValue - 1].Count);
      bool flip = this.slopeSignField < 0;
      return GrayscaleSamples.Transform(stream, (int)stream.PixelDataInfo.BitsAllocated / 8, stream.PixelDataInfo.Signed,
        v =>
        {
          double y = Math.Min(1, ramp[Math.Min(v, ramp.MaximumBinValue - 1)].Count / total);
          return minimum + (int)Math.Round((flip ? 1 - y : y) * (maximum - minimum));
        }, minimum, maximum);
    }
  }
}
