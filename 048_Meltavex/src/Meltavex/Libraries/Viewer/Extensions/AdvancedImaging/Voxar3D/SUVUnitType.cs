namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D
{
  /// <summary>Unit type of SUV values.</summary>
  public enum SUVUnitType
  {
    /// <summary>
    /// Unknown is 0, so a field left at its default reads Unknown.
    /// </summary>
    Unknown = 0,
    Weight = 1,
    Surface = 2,
    Mass = 3,
  }
}
