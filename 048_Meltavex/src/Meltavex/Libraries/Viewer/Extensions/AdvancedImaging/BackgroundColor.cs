namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging
{
  /// <summary>Background color of the views.</summary>
  public enum BackgroundColor
  {
    /// <summary>
    /// Unknown is -1, so a field left at its default reads Black.
    /// </summary>
    Unknown = -1,
    Black = 0,
    DarkGrey = 1,
    LightGrey = 2,
    White = 3,
  }
}
