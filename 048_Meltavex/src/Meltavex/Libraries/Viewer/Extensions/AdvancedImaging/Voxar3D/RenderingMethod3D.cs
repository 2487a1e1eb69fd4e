/*
 * 3D rendering methods; the values are not contiguous, with 0 followed by 7 through 10.
 */
namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D
{
  /// <summary>3D rendering method.</summary>
  public enum RenderingMethod3D
  {
    Unknown = 0,
    Color = 8,
    Greyscale = 7,
    MIP = 9,
    Shaded = 10,
  }
}
