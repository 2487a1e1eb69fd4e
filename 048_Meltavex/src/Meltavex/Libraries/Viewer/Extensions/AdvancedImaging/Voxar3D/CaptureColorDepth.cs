namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D
{
  /// <summary>Color depth of captured images.</summary>
  public enum CaptureColorDepth
  {
    /// <summary>
    /// These values equal the CaptureColorDepth dispatch IDs in VoxarDispatchID.
    /// </summary>
    InterleavedRGB8Bit = 180,
    Monochrome16Bit = 181,
    Monochrome8Bit = 179,
  }
}
