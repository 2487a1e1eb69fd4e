namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System;

  /// <summary>
  /// The per-format work of the filter: samples from the pixel padding value through the
  /// padding range limit are set to the display padding value (PaddingValue).
  /// </summary>
  public partial class PixelPaddingValueFilter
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

    private PixelDataStream Apply(PixelDataStream stream, int bytesPerSample, bool signed)
    {
      int low = Math.Min(this.paddingValueField, this.paddingMinimumStoredLimitField);
      int high = Math.Max(this.paddingValueField, this.paddingMinimumStoredLimitField);
      int padding = this.pixelPaddingValueField;
      int minimum, maximum;
      GrayscaleSamples.Limits(bytesPerSample, signed, out minimum, out maximum);
      return GrayscaleSamples.Transform(stream, bytesPerSample, signed,
        v => v >= low && v <= high ? padding : v, minimum, maximum);
    }
  }
}
