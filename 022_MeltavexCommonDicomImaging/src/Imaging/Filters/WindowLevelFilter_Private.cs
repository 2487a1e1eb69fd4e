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
      double lower = _center - 0.5 - (_width - 1) / 2;
      double upper = _center - 0.5 + (_width - 1) / 2;
      if (value <= lower)
        return outputMinimum;
      if (value > upper)
        return outputMaximum;
      double width = _width > 1 ? _width - 1 : 1;
      return ((value - (_center - 0.5)) / width + 0.5) * (outputMaximum - outputMinimum) + outputMinimum;
    }
  }
}
