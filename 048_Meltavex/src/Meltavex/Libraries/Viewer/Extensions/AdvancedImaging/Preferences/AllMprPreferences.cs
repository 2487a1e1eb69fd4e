/*
 * Keeps nineteen MPR settings in typed fields and exposes them through numeric preference ids, so
 * callers read and write any setting with the same two calls. Data boxes the field for an id into
 * a valid ModelData. SetData unboxes or converts an incoming ModelData into that field, then
 * raises PreferenceChanged with the id through the base class. Ids it doesn't know go to
 * Preferences, whose Data returns an invalid ModelData and whose SetData returns false. Invalid
 * input is refused before any field is touched, so no event fires for it.
 */
namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Preferences
{
  /// <summary>Implementations of the configuration settings used by <see cref="AllMprPreferences"/>.</summary>
  public class AllMprPreferences
    : Preferences
  {
    /// <summary>Gets preference information.</summary>
    public override ModelData Data(int preference)
    {
      // Each branch below assigns data, so null is never returned.
      ModelData data = null;
      switch (preference)
      {
        // MPR
        //
        case 1: // BackgroundColor
        {
          // Enum settings are boxed as their enum type, and readers such as VoxarPreferences unbox
          // Value straight back to it.
          data = new ModelData(_backgroundColor);
          break;
        }

        case 2: // DefaultMode
        {
          data = new ModelData(_defaultMode);
          break;
        }

        case 3: // DefaultSlabThicknessMM
        {
          data = new ModelData(_defaultSlabThicknessMM);
          break;
        }

        case 4: // DefaultSpecializedView
        {
          data = new ModelData(_defaultSpecializedViewMode);
          break;
        }

        case 5: // EmphasizeLines
        {
          data = new ModelData(_emphasizeLines);
          break;
        }

        case 6: // ImageLayout
        {
          data = new ModelData(_imageLayout);
          break;
        }

        case 7: // OrientationLabelFormat
        {
          data = new ModelData(_orientationLabelFormat);
          break;
        }

        // Ids are not in numeric order here: 16 sits between 7 and 8, and SetData and
        // VoxarPreferences must use the same numbers.
        case 16: // OrthoDeltaMM
        {
          data = new ModelData(_scrollDeltaOrthoMM);
          break;
        }

        case 8: // RotationStepDegrees
        {
          data = new ModelData(_rotationStepDegrees);
          break;
        }

        case 9: // ShowAnnotations
        {
          data = new ModelData(_showAnnotations);
          break;
        }

        case 10: // ShowBorders
        {
          data = new ModelData(_showBorders);
          break;
        }

        case 11: // ShowCrosshairs
        {
          data = new ModelData(_showCrosshair);
          break;
        }

        case 12: // ShowLabels
        {
          data = new ModelData(_showLabels);
          break;
        }

        case 13: // ShowScale
        {
          data = new ModelData(_showScale);
          break;
        }

        case 14: // ShowTitles
        {
          data = new ModelData(_showTitles);
          break;
        }

        case 15: // ShowVoiOutline
        {
          data = new ModelData(_showVoiOutline);
          break;
        }

        case 18: // SlabRenderingMethod
        {
          data = new ModelData(_slabRenderingMethod);
          break;
        }

        case 17: // SpecializedDeltaMM
        {
          data = new ModelData(_scrollDeltaSpecializedMM);
          break;
        }

        case 19: // VrShading
        {
          data = new ModelData(_vrShading);
          break;
        }

        default:
        {
          // Unknown ids, such as 0 or 20, reach Preferences.Data and come back as a new ModelData
          // with Valid false.
          data = base.Data(preference);
          break;
        }
      }

      return data;
    }

    /// <summary>Sets the preference information.</summary>
    public override bool SetData(ModelData data, int preference)
    {
      // Starts true so that every known id counts as success once its field is written; only the
      // base call can turn it false.
      bool success = true;
      // A ModelData built with the parameterless constructor, or one after MarkInvalid, is refused
      // here and the field stays unchanged.
      if (data.Valid)
      {
        switch (preference)
        {
          // MPR
          //
          case 1: // BackgroundColor
          {
            // This is a direct unboxing. Value must hold a BackgroundColor or a boxed int,
            // otherwise an InvalidCastException escapes SetData, and a null Value throws
            // NullReferenceException.
            _backgroundColor = (BackgroundColor)data.Value;
            break;
          }

          case 2: // DefaultMode
          {
            _defaultMode = (MprMode)data.Value;
            break;
          }

          case 3: // DefaultSlabThicknessMM
          {
            _defaultSlabThicknessMM = data.ToDouble();
            break;
          }

          case 4: // DefaultSpecializedView
          {
            _defaultSpecializedViewMode = (SpecializedMPRView)data.Value;
            break;
          }

          case 5: // EmphasizeLines
          {
            _emphasizeLines = data.ToBool();
            break;
          }

          case 6: // ImageLayout
          {
            _imageLayout = (AdvancedImageLayout)data.Value;
            break;
          }

          case 7: // OrientationLabelFormat
          {
            _orientationLabelFormat = (OrientationLabelFormat)data.Value;
            break;
          }

          case 16: // OrthoDeltaMM
          {
            _scrollDeltaOrthoMM = data.ToDouble();
            break;
          }

          case 8: // RotationStepDegrees
          {
            // ToInt needs a boxed int; a double such as 15.0 is not converted and throws.
            _rotationStepDegrees = data.ToInt();
            break;
          }

          case 9: // ShowAnnotations
          {
            _showAnnotations = data.ToBool();
            break;
          }

          case 10: // ShowBorders
          {
            _showBorders = data.ToBool();
            break;
          }

          case 11: // ShowCrosshairs
          {
            _showCrosshair = data.ToBool();
            break;
          }

          case 12: // ShowLabels
          {
            _showLabels = data.ToBool();
            break;
          }

          case 13: // ShowScale
          {
            _showScale = data.ToBool();
            break;
          }

          case 14: // ShowTitles
          {
            _showTitles = data.ToBool();
            break;
          }

          case 15: // ShowVoiOutline
          {
            _showVoiOutline = data.ToBool();
            break;
          }

          case 18: // SlabRenderingMethod
          {
            _slabRenderingMethod = (SlabRenderingMethod)data.Value;
            break;
          }

          case 17: // SpecializedDeltaMM
          {
            _scrollDeltaSpecializedMM = data.ToDouble();
            break;
          }

          case 19: // VrShading
          {
            _vrShading = (VrShading)data.Value;
            break;
          }

          default:
          {
            // Ids outside this switch get Preferences.SetData, which returns false, so nothing is
            // stored and no event fires.
            success = base.SetData(data, preference);
            break;
          }
        }

        if (success)
        {
          // Raised after the field is written, even when the new value equals the old one;
          // handlers get the id, for example 16 for the ortho scroll step.
          this.OnPreferenceChanged(preference);
        }
      }
      else
      {
        success = false;
      }

      return success;
    }

    #region private members

    /// <summary>
    /// Has no initializer, so it starts at Black, the enum's zero value.
    /// </summary>
    private BackgroundColor _backgroundColor;

    // MPR
    private MprMode _defaultMode = MprMode.RapidScroll;
    private double _defaultSlabThicknessMM = 5.0;
    /// <summary>
    /// Starts at UserChoice, the zero value of SpecializedMPRView.
    /// </summary>
    private SpecializedMPRView _defaultSpecializedViewMode;
    private bool _emphasizeLines = true;
    private AdvancedImageLayout _imageLayout = AdvancedImageLayout.TwoByTwo;
    private OrientationLabelFormat _orientationLabelFormat = OrientationLabelFormat.Abbreviations;
    private int _rotationStepDegrees = 15;
    private double _scrollDeltaOrthoMM = 5.0;
    private double _scrollDeltaSpecializedMM = 5.0;
    private bool _showAnnotations = true;
    private bool _showBorders = true;
    /// <summary>
    /// ShowCrosshairs, ShowLabels, ShowScale and ShowVoiOutline start false, while annotations,
    /// borders, titles and emphasized lines start true.
    /// </summary>
    private bool _showCrosshair;
    private bool _showLabels;
    private bool _showScale;
    private bool _showTitles = true;
    private bool _showVoiOutline;
    private SlabRenderingMethod _slabRenderingMethod = SlabRenderingMethod.MIP;
    private VrShading _vrShading = VrShading.SpecularMedium;
    #endregion private members
  }
}
