/*
 * The four integer entry points differ only in sample width and signedness. Apply turns these into
 * clamping limits through GrayscaleSamples.Limits, and GrayscaleSamples.Transform then rewrites
 * the buffer in place. Float data goes through TransformFloat without clamping.
 */
namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System;

  /// <summary>
  /// The per-format work of the filter: each sample becomes sample * Slope + Intercept,
  /// rounded and held inside the range of the sample type.
  /// </summary>
  public partial class LinearTransformationFilter
  {
    private PixelDataStream Apply8BitSigned(PixelDataStream stream)
    {
      return Apply(stream, 1, true);
    }

    private PixelDataStream Apply8BitUnsigned(PixelDataStream stream)
    {
      return Apply(stream, 1, false);
    }

    private PixelDataStream Apply16BitSigned(PixelDataStream stream)
    {
      return Apply(stream, 2, true);
    }

    private PixelDataStream Apply16BitUnsigned(PixelDataStream stream)
    {
      return Apply(stream, 2, false);
    }

    private PixelDataStream ApplyToFloat(PixelDataStream stream)
    {
      return GrayscaleSamples.TransformFloat(stream, v => v * this.slopeField + this.interceptField);
    }

    private PixelDataStream Apply(PixelDataStream stream, int bytesPerSample, bool signed)
    {
      int minimum, maximum;
      // For 1 unsigned byte the limits are 0..255, and 1 signed byte gives -128..127. With slope 2
      // and intercept 10, an unsigned 200 becomes 410 and is stored as 255. Math.Round rounds
      // halves to even, so 2.5 gives 2.
      GrayscaleSamples.Limits(bytesPerSample, signed, out minimum, out maximum);
      return GrayscaleSamples.Transform(stream, bytesPerSample, signed,
        v => (int)Math.Round(v * this.slopeField + this.interceptField), minimum, maximum);
    }
  }
}
