/*
 * Shading levels for volume rendering; Unknown is zero, and AllMprPreferences defaults to
 * SpecularMedium.
 */
namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging
{
  /// <summary>Shading of volume rendering.</summary>
  public enum VrShading
  {
    Unknown = 0,
    None = 1,
    SpecularOff = 2,
    SpecularLow = 3,
    SpecularMedium = 4,
    SpecularHigh = 5,
    SpecularVeryHigh = 6,
    Rainbow = 7,
  }
}
