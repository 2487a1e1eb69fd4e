namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System;

  /// <summary>
  /// Translates the supplied pixel data sample into a monochrom output.
  /// </summary>
  public partial class SignedToUnsignedPixelDataFilter : AbstractPixelDataFilter
  {
    /// <summary>
    /// Returns an unsigned copy of a signed stream: each stored sample is moved up by half the
    /// stored range (2^(BitsStored-1)), so the smallest signed value becomes 0. An unsigned stream
    /// is returned as a plain copy.
    /// </summary>
    /// <param name="stream">The pixel data to be processed by the filter.</param>
    /// <returns>The pixel data returned after being processed by the filter.</returns>
    public override PixelDataStream Apply(PixelDataStream stream)
    {
      if (stream == null)
      {
        throw new ArgumentNullException("stream");
      }

      stream.Position = 0;
      PixelDataStream filteredData = stream.Clone();
      PixelDataInfo info = filteredData.PixelDataInfo;
      if (!info.Signed)
      {
        return filteredData;
      }

      int bitsStored = (int)info.BitsStored;
      int offset = 1 << (bitsStored - 1);
      int mask = (1 << bitsStored) - 1;
      byte[] buffer = filteredData.GetBuffer();
      long length = filteredData.Length;

      // In two's complement, adding half the range to a value of bitsStored bits is the same as
      // flipping its top bit.
      if (info.BitsAllocated <= 8)
      {
        for (long i = 0; i < length; ++i)
        {
          buffer[i] = (byte)((buffer[i] & mask) ^ offset);
        }
      }
      else
      {
        for (long i = 0; i + 1 < length; i += 2)
        {
          int sample = ((buffer[i] | (buffer[i + 1] << 8)) & mask) ^ offset;
          buffer[i] = (byte)sample;
          buffer[i + 1] = (byte)(sample >> 8);
        }
      }

      info.Signed = false;
      info.SmallestStoredPixelValue += offset;
      info.LargestStoredPixelValue += offset;
      filteredData.Position = 0;
      return filteredData;
    }
  }
}
