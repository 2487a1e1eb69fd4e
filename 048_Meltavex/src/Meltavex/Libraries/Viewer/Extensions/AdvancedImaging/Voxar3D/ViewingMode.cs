/*
 * Viewing modes of the 3D component, using sparse integer values; casting another number yields an
 * undefined member rather than an error.
 */
namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D
{
  /// <summary>Viewing mode of the 3D component.</summary>
  public enum ViewingMode
  {
    Unknown = 0,
    None = 3,
    Review2D = 5,
    Compare2D = 6,
    Review3D = 12,
    Segmentation3D = 13,
    Targeted3D = 14,
    MPREndoscopic = 16,
    MPRStandard = 20,
    MPROblique = 21,
    MPRCurved = 22,
    MPRCrossCurve = 23,
    MPRVessel = 205,
  }
}
