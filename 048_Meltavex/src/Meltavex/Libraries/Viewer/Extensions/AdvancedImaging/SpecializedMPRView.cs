namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging
{
  /// <summary>Orientation of the specialized MPR view.</summary>
  public enum SpecializedMPRView
  {
    /// <summary>
    /// Unknown is -1, so a field left at its default reads UserChoice.
    /// </summary>
    Unknown = -1,
    UserChoice = 0,
    Transverse = 1,
    Coronal = 2,
    Sagittal = 3,
  }
}
