namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging
{
  /// <summary>Handles a capture.</summary>
  public delegate void CaptureHandler();
}
