namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  /// <summary>
  /// The filter's work: color streams become 8-bpp grayscale (16-bpp for 16-bit channels) by
  /// luminance, through DicomPixelDataConverter.TransformPixelStream; grayscale passes through.
  /// </summary>
  public partial class ColorToGrayScaleFilter
  {
    public override PixelDataStream Apply(PixelDataStream stream)
    {
      if (stream == null)
      {
        throw new System.ArgumentNullException("stream");
      }

      uint channels = PixelDataInfo.GetSamplesPerPixelFromPixelDataFormat(stream.PixelDataInfo.PixelDataFormat);
      if (channels < 3)
      {
        return stream;
      }

      bool wide = PixelDataInfo.GetBytesPerPixelFromPixelDataFormat(stream.PixelDataInfo.PixelDataFormat) / channels == 2;
      return DicomPixelDataConverter.TransformPixelStream(stream,
        wide ? PixelDataFormat.Format16bppGrayScale : PixelDataFormat.Format8bppGrayScale);
    }
  }
}
