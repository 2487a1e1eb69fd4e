/*
 * Mouse modes of the MPR views; AllMprPreferences stores one as its default mode, which starts at
 * RapidScroll.
 */
namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging
{
  /// <summary>Mouse mode of the MPR views.</summary>
  public enum MprMode
  {
    None = 0,
    ArrowAnnotation = 1,
    Capture = 2,
    RapidScroll = 3,
    AlignOrthos = 4,
    MeasureAngle = 5,
    MeasureEllipse = 6,
    MeasureLine = 7,
    Pan = 8,
    TextAnnotation = 9,
    WindowLevel = 10,
    Zoom = 11,
    Oblique = 12,
  }
}
