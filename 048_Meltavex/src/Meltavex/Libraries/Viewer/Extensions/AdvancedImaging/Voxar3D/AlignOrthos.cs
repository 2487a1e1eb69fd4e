namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D
{
  /// <summary>How the orthogonal views are aligned.</summary>
  public enum AlignOrthos
  {
    /// <summary>
    /// These values equal the MprAlignOrthos dispatch IDs in VoxarDispatchID.
    /// </summary>
    AcquiredSlices = 244,
    PatientLabels = 245,
  }
}
