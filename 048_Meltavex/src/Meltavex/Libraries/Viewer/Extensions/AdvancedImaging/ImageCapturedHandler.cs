namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging
{
  /// <summary>Handles a captured DICOM image.</summary>
  /// <param name="dicomImage">The captured image.</param>
  public delegate void ImageCapturedHandler(byte[] dicomImage);
}
