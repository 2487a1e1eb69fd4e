/*
 * Named color maps; the declaration order differs from the value order, and Greyscale is 0.
 */
namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D
{
  /// <summary>Named color maps.</summary>
  public enum ColorMap
  {
    Cardiac = 1,
    Greyscale = 0,
    HotIron = 2,
    Rainbow = 3,
    RedLinear = 4,
    Unknown = 5,
  }
}
