namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System;

  /// <summary>
  /// The per-format work of the filter: the linear VOI function of PS3.3 C.11.2.1.2 with
  /// WindowCenter and WindowWidth, mapped onto the sample range of the stream (onto 0..1 for
  /// floating point samples).
  /// </summary>
  public partial class WindowLevelFilter
  {
    private PixelDataStream Apply_8bppGrayScale_Signed(PixelDataStream stream)
    {
      return Apply(stream, 1, true);
    }

    private PixelDataStream Apply_8bppGrayScale_Unsigned(PixelDataStream stream)
    {
      return Apply(stream, 1, false);
    }

    private PixelDataStream Apply_16bppGrayScale_Signed(PixelDataStream stream)
    {
      return Apply(stream, 2, true);
    }

    private PixelDataStream Apply_16bppGrayScale_Unsigned(PixelDataStream stream)
    {
      return Apply(stream, 2, false);
    }

    private PixelDataStream Apply_GrayScale_Float(PixelDataStream stream)
    {
      return GrayscaleSamples.TransformFloat(stream, v => (float)Window(v, 0, 1));
    }

    private PixelDataStream Apply(PixelDataStream stream, int bytesPerSample, bool signed)
    {
      int minimum = stream.PixelDataInfo.MinimumSampleValue;
      int maximum = stream.PixelDataInfo.MaximumSampleValue;
      return GrayscaleSamples.Transform(stream, bytesPerSample, signed,
        v => (int)Math.Round(Window(v, minimum, maximum)), minimum, maximum);
    }

    private double Window(double value, double outputMinimum, double outputMaximum)
    {
      return Window(value, _center, _width, outputMinimum, outputMaximum);
    }

    /// <summary>
    /// The linear VOI function: value (after the modality rescale) mapped through the window onto
    /// outputMinimum..outputMaximum. The image views build their display LUTs with it too.
    /// </summary>
    public static double Window(double value, double center, double windowWidth, double outputMinimum, double outputMaximum)
    {
      double lower = center - 0.5 - (windowWidth - 1) / 2;
      double upper = center - 0.5 + (windowWidth - 1) / 2;
      if (value <= lower)
        return outputMinimum;
      if (value > upper)
        return outputMaximum;
      double width = windowWidth > 1 ? windowWidth - 1 : 1;
      return ((value - (center - 0.5)) / width + 0.5) * (outputMaximum - outputMinimum) + outputMinimum;
    }
  }
}
