namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  /// <summary>
  /// Converts a color image to a grayscale image.
  /// </summary>
  public partial class ColorToGrayScaleFilter : AbstractPixelDataFilter
  {
  }
}
