namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System;

  /// <summary>
  /// In-place per-sample work of the grayscale filters: reads each 8- or 16-bit sample
  /// (signed or not), maps it, clamps it to the range given and writes it back, keeping the
  /// smallest and largest stored values of the pixels the mask leaves in (a non-zero mask
  /// byte leaves a pixel out of those two values).
  /// </summary>
  internal static class GrayscaleSamples
  {
    public static unsafe PixelDataStream Transform(PixelDataStream stream, int bytesPerSample, bool signed, Func<int, int> map, int minimum, int maximum)
    {
      int count = (int)(stream.PixelDataInfo.Rows * stream.PixelDataInfo.Columns);
      int smallest = int.MaxValue;
      int largest = int.MinValue;
      byte[] mask = stream.Mask == null ? null : stream.Mask.GetBuffer();
      fixed (byte* start = stream.GetBuffer())
      {
        for (int i = 0; i < count; ++i)
        {
          int value;
          if (bytesPerSample == 1)
            value = signed ? (int)((sbyte*)start)[i] : (int)start[i];
          else
            value = signed ? (int)((short*)start)[i] : (int)((ushort*)start)[i];

          value = Math.Min(maximum, Math.Max(minimum, map(value)));

          if (bytesPerSample == 1)
            start[i] = (byte)value;
          else
            ((ushort*)start)[i] = (ushort)value;

          if (mask == null || mask[i] == 0)
          {
            if (value < smallest)
              smallest = value;
            if (value > largest)
              largest = value;
          }
        }
      }

      if (smallest <= largest)
      {
        stream.PixelDataInfo.SmallestStoredPixelValue = smallest;
        stream.PixelDataInfo.LargestStoredPixelValue = largest;
      }
      return stream;
    }

    /// <summary>
    /// The same over 32-bit floating point samples, without clamping.
    /// </summary>
    public static unsafe PixelDataStream TransformFloat(PixelDataStream stream, Func<float, float> map)
    {
      int count = (int)(stream.PixelDataInfo.Rows * stream.PixelDataInfo.Columns);
      fixed (byte* start = stream.GetBuffer())
      {
        float* samples = (float*)start;
        for (int i = 0; i < count; ++i)
        {
          samples[i] = map(samples[i]);
        }
      }
      return stream;
    }

    /// <summary>
    /// Smallest and largest value a sample of the stream can hold.
    /// </summary>
    public static void Limits(int bytesPerSample, bool signed, out int minimum, out int maximum)
    {
      int bits = bytesPerSample * 8;
      minimum = signed ? -(1 << (bits - 1)) : 0;
      maximum = signed ? (1 << (bits - 1)) - 1 : (1 << bits) - 1;
    }
  }
}
