namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging
{
  /// <summary>Format of the orientation labels.</summary>
  public enum OrientationLabelFormat
  {
    /// <summary>
    /// Unknown is -1, so a field left at its default reads WholeWords.
    /// </summary>
    Unknown = -1,
    WholeWords = 0,
    ShortText = 1,
    Abbreviations = 2,
    XYZ = 3,
  }
}
