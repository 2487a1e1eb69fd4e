namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  /// <summary>
  /// Translates the supplied pixel data sample into a monochrom output.
  /// </summary>
  public partial class SignedToUnsignedPixelDataFilter : AbstractPixelDataFilter
  {
  }
}
