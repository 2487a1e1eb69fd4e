namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System;

  /// <summary>
  /// The filter's work: with x the sample as a ratio of the sample range, the output ratio is
  /// Slope * x up to Center and rises by TaperSlope beyond it, clipped at the maximum.
  /// </summary>
  public partial class HistogramExpansionExFilter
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

      int minimum = stream.PixelDataInfo.MinimumSampleValue;
      int maximum = stream.PixelDataInfo.MaximumSampleValue;
      double range = Math.Max(1, maximum - minimum);
      return GrayscaleSamples.Transform(stream, (int)stream.PixelDataInfo.BitsAllocated / 8, stream.PixelDataInfo.Signed,
        v =>
        {
          double x = (v - minimum) / range;
          double y = x <= this.center
            ? this.normalSlope * x
            : this.normalSlope * this.center + this.taperSlope * (x - this.center);
          return minimum + (int)Math.Round(Math.Min(1, y) * range);
        }, minimum, maximum);
    }
  }
}
