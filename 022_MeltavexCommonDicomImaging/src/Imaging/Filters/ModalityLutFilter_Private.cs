namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System;

  /// <summary>
  /// The per-format work of the filter (PS3.3 C.11.1). Without a LUT each sample becomes
  /// sample * slope + intercept; unsigned data that this takes below zero is stored signed.
  /// With a LUT each sample picks its entry (samples outside the mapped range take the first or
  /// last entry); on 8-bit data deeper entries are scaled to 8 bits.
  /// </summary>
  public partial class ModalityLutFilter
  {
    private PixelDataStream Apply8BitSigned(PixelDataStream stream)
    {
      return ApplyRescale(stream, 1, true);
    }

    private PixelDataStream Apply8BitUnsigned(PixelDataStream stream)
    {
      return ApplyRescale(stream, 1, false);
    }

    private PixelDataStream Apply16BitSigned(PixelDataStream stream)
    {
      return ApplyRescale(stream, 2, true);
    }

    private PixelDataStream Apply16BitUnsigned(PixelDataStream stream)
    {
      return ApplyRescale(stream, 2, false);
    }

    private PixelDataStream Apply8BitSignedWithLut(PixelDataStream stream)
    {
      return ApplyLut(stream, 1, true);
    }

    private PixelDataStream Apply8BitUnsignedWithLut(PixelDataStream stream)
    {
      return ApplyLut(stream, 1, false);
    }

    private PixelDataStream Apply16BitSignedWithLut(PixelDataStream stream)
    {
      return ApplyLut(stream, 2, true);
    }

    private PixelDataStream Apply16BitUnsignedWithLut(PixelDataStream stream)
    {
      return ApplyLut(stream, 2, false);
    }

    private PixelDataStream ApplyRescale(PixelDataStream stream, int bytesPerSample, bool signed)
    {
      Func<int, int> rescale = v => (int)Math.Round(v * this.rescaleSlope + this.rescaleIntercept);
      bool outputSigned = signed
        || rescale(stream.PixelDataInfo.MinimumSampleValue) < 0
        || rescale(stream.PixelDataInfo.MaximumSampleValue) < 0;
      int minimum, maximum;
      GrayscaleSamples.Limits(bytesPerSample, outputSigned, out minimum, out maximum);
      GrayscaleSamples.Transform(stream, bytesPerSample, signed, rescale, minimum, maximum);
      if (outputSigned && !signed)
      {
        stream.PixelDataInfo.Signed = true;
        stream.PixelDataInfo.BitsStored = (uint)(bytesPerSample * 8);
      }
      return stream;
    }

    private PixelDataStream ApplyLut(PixelDataStream stream, int bytesPerSample, bool signed)
    {
      ushort[] lut = this.lutData;
      int first = signed ? (short)this.lutFirstStoredPixelValueMapped : this.lutFirstStoredPixelValueMapped;
      int shift = bytesPerSample == 1 && this.lutDepth > 8 ? this.lutDepth - 8 : 0;
      GrayscaleSamples.Transform(stream, bytesPerSample, signed,
        v => lut[Math.Min(lut.Length - 1, Math.Max(0, v - first))] >> shift,
        0, bytesPerSample == 1 ? byte.MaxValue : ushort.MaxValue);
      stream.PixelDataInfo.Signed = false;
      return stream;
    }
  }
}
