/*
 * Wraps the id-based settings of AllMprPreferences in typed properties. Each getter calls Data
 * with the setting's id and unboxes or converts the result. Each setter boxes the value in a new
 * ModelData and calls SetData, which stores it and raises PreferenceChanged. The Data and SetData
 * overrides pass only ids 1 to 19 through and answer every other id themselves, so calls on this
 * class never reach the Preferences base.
 */
namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Preferences
{
  /// <summary>Implementations of the configuration settings used by <see cref="VoxarPreferences"/>.</summary>
  public class VoxarPreferences
    : AllMprPreferences
  {
    public BackgroundColor BackgroundColor
    {
      // Id 1 always yields a valid ModelData holding a BackgroundColor, so the unboxing cast has a
      // value to read.
      get { return (BackgroundColor)Data(1).Value; }
      // The bool returned by SetData is not passed back to the caller.
      set { SetData(new ModelData(value), 1); }
    }

    public MprMode DefaultMode
    {
      get { return (MprMode)Data(2).Value; }
      set { SetData(new ModelData(value), 2); }
    }

    public double DefaultSlabThicknessMM
    {
      // Doubles round-trip unchanged: setting 2.5 stores 2.5, and the getter returns 2.5.
      get { return Data(3).ToDouble(); }
      set { SetData(new ModelData(value), 3); }
    }

    public SpecializedMPRView DefaultSpecializedView
    {
      get { return (SpecializedMPRView)Data(4).Value; }
      set { SetData(new ModelData(value), 4); }
    }

    public bool EmphasizeLines
    {
      get { return Data(5).ToBool(); }
      set { SetData(new ModelData(value), 5); }
    }

    public AdvancedImageLayout ImageLayout
    {
      get { return (AdvancedImageLayout)Data(6).Value; }
      set { SetData(new ModelData(value), 6); }
    }

    public OrientationLabelFormat OrientationLabelFormat
    {
      get { return (OrientationLabelFormat)Data(7).Value; }
      set { SetData(new ModelData(value), 7); }
    }

    public int RotationStepDegrees
    {
      get { return Data(8).ToInt(); }
      set { SetData(new ModelData(value), 8); }
    }

    /// <summary>
    /// Uses id 16, not 9, because ids follow the numbering of AllMprPreferences, not the order of
    /// these properties.
    /// </summary>
    public double OrthoDeltaMM
    {
      get { return Data(16).ToDouble(); }
      set { SetData(new ModelData(value), 16); }
    }

    public double SpecializedDeltaMM
    {
      get { return Data(17).ToDouble(); }
      set { SetData(new ModelData(value), 17); }
    }

    public bool ShowAnnotations
    {
      get { return Data(9).ToBool(); }
      set { SetData(new ModelData(value), 9); }
    }

    public bool ShowBorders
    {
      get { return Data(10).ToBool(); }
      set { SetData(new ModelData(value), 10); }
    }

    public bool ShowCrosshairs
    {
      get { return Data(11).ToBool(); }
      set { SetData(new ModelData(value), 11); }
    }

    public bool ShowLabels
    {
      get { return Data(12).ToBool(); }
      set { SetData(new ModelData(value), 12); }
    }

    public bool ShowScale
    {
      get { return Data(13).ToBool(); }
      set { SetData(new ModelData(value), 13); }
    }

    public bool ShowTitles
    {
      get { return Data(14).ToBool(); }
      set { SetData(new ModelData(value), 14); }
    }

    public bool ShowVoiOutline
    {
      get { return Data(15).ToBool(); }
      set { SetData(new ModelData(value), 15); }
    }

    public SlabRenderingMethod SlabRenderingMethod
    {
      get { return (SlabRenderingMethod)Data(18).Value; }
      set { SetData(new ModelData(value), 18); }
    }

    public VrShading VrShading
    {
      get { return (VrShading)Data(19).Value; }
      set { SetData(new ModelData(value), 19); }
    }

    public override ModelData Data(int preference)
    {
      ModelData data = null;
      switch (preference)
      {
        // MPR
        //
        case 1:
        case 2:
        case 3:
        case 4:
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
        case 10:
        case 11:
        case 12:
        case 13:
        case 14:
        case 15:
        case 16:
        case 17:
        case 18:
        case 19:
        {
          // AllMprPreferences answers each of ids 1 to 19 with a valid ModelData.
          data = base.Data(preference);
          break;
        }

        default:
        {
          // Any other id, such as 0 or 20, returns an invalid ModelData without calling the base.
          data = new ModelData();
          break;
        }
      }

      return data;
    }

    public override bool SetData(ModelData data, int preference)
    {
      // Starts false so that ids outside 1 to 19 report failure.
      bool success = false;
      switch (preference)
      {
        // MPR
        //
        case 1:
        case 2:
        case 3:
        case 4:
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
        case 10:
        case 11:
        case 12:
        case 13:
        case 14:
        case 15:
        case 16:
        case 17:
        case 18:
        case 19:
        {
          // Both the result and the PreferenceChanged event come from AllMprPreferences, including
          // its refusal of invalid data.
          success = base.SetData(data, preference);
          break;
        }

        default:
        {
          break;
        }
      }

      return success;
    }
  }
}
