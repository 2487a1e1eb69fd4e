namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging
{
  /// <summary>Layout of the advanced imaging views.</summary>
  public enum AdvancedImageLayout
  {
    /// <summary>
    /// Unknown is 0, so a field left at its default reads Unknown.
    /// </summary>
    Unknown = 0,
    TwoByTwo = 1,
    ThreePlusOne = 2,
    SagittalCoronal = 3,
    CoronalSagittal = 4,
  }
}
