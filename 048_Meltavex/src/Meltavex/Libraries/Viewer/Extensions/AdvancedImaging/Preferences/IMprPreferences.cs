/*
 * Declares read-write access to the nineteen MPR settings that AllMprPreferences stores by numeric
 * id. Two names differ from the matching VoxarPreferences properties: DefaultSpecializedMPRView
 * and VRShading here, DefaultSpecializedView and VrShading there.
 */
namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Preferences
{
  /// <summary>Settings of the MPR views.</summary>
  public interface IMprPreferences
  {
    AdvancedImageLayout ImageLayout { get; set; }

    MprMode DefaultMode { get; set; }

    bool ShowBorders { get; set; }

    bool ShowTitles { get; set; }

    bool ShowLabels { get; set; }

    bool ShowScale { get; set; }

    bool ShowCrosshairs { get; set; }

    bool ShowVoiOutline { get; set; }

    bool ShowAnnotations { get; set; }

    bool EmphasizeLines { get; set; }

    OrientationLabelFormat OrientationLabelFormat { get; set; }

    BackgroundColor BackgroundColor { get; set; }

    SpecializedMPRView DefaultSpecializedMPRView { get; set; }

    /// <summary>
    /// These MM values are doubles, matching the doubles that AllMprPreferences unboxes for ids 16,
    /// 17 and 3.
    /// </summary>
    double OrthoDeltaMM { get; set; }

    double SpecializedDeltaMM { get; set; }

    double DefaultSlabThicknessMM { get; set; }

    int RotationStepDegrees { get; set; }

    SlabRenderingMethod SlabRenderingMethod { get; set; }

    VrShading VRShading { get; set; }
  }
}
