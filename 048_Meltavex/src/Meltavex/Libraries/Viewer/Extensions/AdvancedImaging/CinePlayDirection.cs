namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging
{
  /// <summary>Direction a cine plays in.</summary>
  public enum CinePlayDirection
  {
    /// <summary>
    /// Play directions map to the 3D component's direction dispatch IDs.
    /// </summary>
    Forward = 0,
    Backward = 1,
  }
}
