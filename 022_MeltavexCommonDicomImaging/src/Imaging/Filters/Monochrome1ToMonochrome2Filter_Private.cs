namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  /// <summary>
  /// The signed and 16-bit inversions: each sample is mirrored inside the range of the
  /// stored bits, so the smallest value becomes the largest.
  /// </summary>
  public partial class Monochrome1ToMonochrome2Filter
  {
    private PixelDataStream Apply8BitSigned(PixelDataStream stream)
    {
      return Invert(stream, 1, true);
    }

    private PixelDataStream Apply16BitSigned(PixelDataStream stream)
    {
      return Invert(stream, 2, true);
    }

    private PixelDataStream Apply16BitUnsigned(PixelDataStream stream)
    {
      return Invert(stream, 2, false);
    }

    private static PixelDataStream Invert(PixelDataStream stream, int bytesPerSample, bool signed)
    {
      int mirror = stream.PixelDataInfo.MinimumSampleValue + stream.PixelDataInfo.MaximumSampleValue;
      int minimum, maximum;
      GrayscaleSamples.Limits(bytesPerSample, signed, out minimum, out maximum);
      return GrayscaleSamples.Transform(stream, bytesPerSample, signed, v => mirror - v, minimum, maximum);
    }
  }
}
