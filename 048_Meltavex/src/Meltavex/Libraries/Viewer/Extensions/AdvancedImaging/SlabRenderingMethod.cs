namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging
{
  /// <summary>Rendering method of a slab.</summary>
  public enum SlabRenderingMethod
  {
    /// <summary>
    /// Unknown is 0, so a field left at its default reads Unknown.
    /// </summary>
    Unknown = 0,
    MIP = 1,
    MinIP = 2,
    AvIP = 3,
    VR = 4,
  }
}
