namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging
{
  /// <summary>How a cine repeats.</summary>
  public enum CinePlayMode
  {
    /// <summary>
    /// Repeat modes map to the 3D component's bounce and loop IDs.
    /// </summary>
    Bounce = 0,
    Loop = 1,
  }
}
