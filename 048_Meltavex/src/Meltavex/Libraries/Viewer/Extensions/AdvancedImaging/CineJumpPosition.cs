namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging
{
  /// <summary>Position a cine jumps to.</summary>
  public enum CineJumpPosition
  {
    /// <summary>
    /// Jump positions map to the 3D component's jump dispatch IDs.
    /// </summary>
    First = 0,
    Last = 1,
  }
}
