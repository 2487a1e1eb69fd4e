/*
 * Holds the user's MPR viewing preferences as private fields, each starting at a built-in default
 * and exposed through a public get/set property. Every setter stores the value and then raises the
 * inherited NeedsSaving flag. Any assignment therefore marks the preferences as dirty, even one
 * that repeats the current value. No setter validates or clamps its input; every value is accepted
 * as given.
 */
using System.Xml.Serialization;
using Meltavex.Libraries.Viewer.Extensions.AdvancedImaging;
using Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Preferences;
using Meltavex.PACS.Data;

namespace Meltavex.Applications.PacsViewer.AppCore.Options
{
    /// <summary>
    /// Implements IMprPreferences on top of PreferencesBase, which supplies NeedsSaving; the
    /// AllPreferences container creates one instance of this class in its constructor.
    /// </summary>
    public class MprPreferences : PreferencesBase, IMprPreferences
    {
        /// <summary>
        /// Defaults: a two-by-two layout in oblique mode, with borders, titles, annotations and
        /// line emphasis on, and labels, scale, crosshairs and the VOI outline off.
        /// </summary>
        private AdvancedImageLayout _imageLayout = AdvancedImageLayout.TwoByTwo;
        private MprMode _defaultMode = MprMode.Oblique;
        private bool _showBorders = true;
        private bool _showTitles = true;
        private bool _showLabels = false;
        private bool _showScale = false;
        private bool _showCrosshairs = false;
        private bool _showVoiOutline = false;
        private bool _showAnnotations = true;
        private bool _emphasizeLines = true;
        private OrientationLabelFormat _orientationLabelFormat = OrientationLabelFormat.Abbreviations;
        /// <summary>
        /// The two step distances and the slab thickness are in millimetres, as the MM suffixes
        /// mark, and all three start at 5.0; nothing here rejects zero or negative values.
        /// </summary>
        private double _orthoDeltaMM = 5.0;
        private double _specializedDeltaMM = 5.0;
        private double _defaultSlabThicknessMM = 5.0;
        /// <summary>
        /// Rotation step in whole degrees, starting at 90, so four steps make a full turn.
        /// </summary>
        private int _rotationStepDegrees = 90;
        private SlabRenderingMethod _slabRenderingMethod = SlabRenderingMethod.AvIP;
        private VrShading _vrShading = VrShading.Rainbow;
        /// <summary>
        /// These two fields have no initializer, so they hold the default value of their types
        /// until they are set or loaded.
        /// </summary>
        private BackgroundColor _backgroundColor;
        private SpecializedMPRView _defaultSpecializedMPRView;
        private string _dxFrameworkPrefs = "";

        public AdvancedImageLayout ImageLayout
        {
            get { return _imageLayout; }
            // Every property below follows the same pattern: assign first, then set NeedsSaving,
            // so the flag is raised even when the new value equals the old one.
            set { _imageLayout = value; NeedsSaving = true; }
        }

        public MprMode DefaultMode
        {
            get { return _defaultMode; }
            set { _defaultMode = value; NeedsSaving = true; }
        }

        public bool ShowBorders
        {
            get { return _showBorders; }
            set { _showBorders = value; NeedsSaving = true; }
        }

        public bool ShowTitles
        {
            get { return _showTitles; }
            set { _showTitles = value; NeedsSaving = true; }
        }

        public bool ShowLabels
        {
            get { return _showLabels; }
            set { _showLabels = value; NeedsSaving = true; }
        }

        public bool ShowScale
        {
            get { return _showScale; }
            set { _showScale = value; NeedsSaving = true; }
        }

        public bool ShowCrosshairs
        {
            get { return _showCrosshairs; }
            set { _showCrosshairs = value; NeedsSaving = true; }
        }

        public bool ShowVoiOutline
        {
            get { return _showVoiOutline; }
            set { _showVoiOutline = value; NeedsSaving = true; }
        }

        public bool ShowAnnotations
        {
            get { return _showAnnotations; }
            set { _showAnnotations = value; NeedsSaving = true; }
        }

        public bool EmphasizeLines
        {
            get { return _emphasizeLines; }
            set { _emphasizeLines = value; NeedsSaving = true; }
        }

        public OrientationLabelFormat OrientationLabelFormat
        {
            get { return _orientationLabelFormat; }
            set { _orientationLabelFormat = value; NeedsSaving = true; }
        }

        public BackgroundColor BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; NeedsSaving = true; }
        }

        public SpecializedMPRView DefaultSpecializedMPRView
        {
            get { return _defaultSpecializedMPRView; }
            set { _defaultSpecializedMPRView = value; NeedsSaving = true; }
        }

        public double OrthoDeltaMM
        {
            get { return _orthoDeltaMM; }
            set { _orthoDeltaMM = value; NeedsSaving = true; }
        }

        public double SpecializedDeltaMM
        {
            get { return _specializedDeltaMM; }
            set { _specializedDeltaMM = value; NeedsSaving = true; }
        }

        public double DefaultSlabThicknessMM
        {
            get { return _defaultSlabThicknessMM; }
            set { _defaultSlabThicknessMM = value; NeedsSaving = true; }
        }

        public int RotationStepDegrees
        {
            get { return _rotationStepDegrees; }
            set { _rotationStepDegrees = value; NeedsSaving = true; }
        }

        public SlabRenderingMethod SlabRenderingMethod
        {
            get { return _slabRenderingMethod; }
            set { _slabRenderingMethod = value; NeedsSaving = true; }
        }

        public VrShading VRShading
        {
            get { return _vrShading; }
            set { _vrShading = value; NeedsSaving = true; }
        }

        /// <summary>
        /// Kept as an opaque string and never parsed here; the setter accepts any value, null
        /// included, and marks the preferences dirty.
        /// </summary>
        public string DXFrameworkPrefs
        {
            get { return _dxFrameworkPrefs; }
            set { _dxFrameworkPrefs = value; NeedsSaving = true; }
        }
    }
}
