namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D
{
  /// <summary>Rotation of the specialized MPR view.</summary>
  public enum MPRViewRotation
  {
    /// <summary>
    /// These values equal the MprSpecializedOrientation dispatch IDs in VoxarDispatchID.
    /// </summary>
    Default = 168,
    RotateClockwise = 169,
    RotateCounterclockwise = 170,
    Flip180 = 171,
    Mirror180 = 172,
  }
}
