/*
 * Hosts an interop 3D/MPR rendering component inside a Windows Forms MprControl and exposes the
 * component's settings and commands as typed .NET properties and methods. Most properties and
 * commands go through three private helpers: GetProperty, SetProperty and InvokeCommand. Each
 * helper calls the component's automation Invoke with a message type and a dispatch ID. Mode-like
 * getters instead probe IsDispatchActive over a fixed order of IDs. The constructor must complete
 * first: it creates the component against this control's window handle, wires a LoadManager for
 * image import and a CaptureManager for capture events, and only then sets the flag that lets
 * OnIdle and WndProc forward to the component. Dispose reverses the advises and handler hookups,
 * and a static counter shared by all instances registers MessageFilter with the first instance and
 * revokes it with the last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Preferences;
using Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D;
using Meltavex.Libraries.Viewer.Extensions.Resources;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.ViewerDicomImaging;
using Voxar3D_ActiveX_Client;
using ViewModel = Meltavex.Common.ComponentModel.ViewModel<Meltavex.Pacs.Documents.DicomFileDocument>;
using ImageViewModel = Meltavex.Common.ComponentModel.ViewModel<Meltavex.Pacs.Documents.ImageDicomFileDocument>;

namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D
{
    using Strings = Meltavex.Libraries.Viewer.Extensions.Resources.Strings;

    /// <summary>
    /// Represents a Voxar 3D MPR control.
    /// </summary>
    public class Voxar3DControl : MprControl
    {   //    // PRIVATE MEMBERS
     //    ============================================================
        // Interop Pointer
        private IPvControl2 _voxarControl;

        /// <summary>
        /// Created in the constructor around the component's importer interface. LoadDicomFiles and
        /// LoadDicomImages hand it their images, and its OutOfMemory event is relayed to the base
        /// class's OnOutOfMemory.
        /// </summary>
        private LoadManager _loadManager;
        /// <summary>
        /// Receives capture callbacks once it is advised to the component in the constructor. Its
        /// CaptureDirectory is set from the first loaded image's folder before each load, so
        /// captures follow the most recent load.
        /// </summary>
        private CaptureManager _captureManager;
        /// <summary>
        /// Cookie returned by Advise for the capture sink. Dispose passes it back to UnAdvise, so
        /// it must stay unchanged for the life of the control.
        /// </summary>
        private int _captureCookie;
        /// <summary>
        /// True only from the end of the constructor until Dispose. OnIdle and WndProc check it, so
        /// no idle call or window message reaches the component while it is half built or after it
        /// is released.
        /// </summary>
        private bool _voxarControlCreated;

        // Constructors
     //    ============================================================

        private static long _instanceCount = 0;
        /// <summary>
        /// Constructs a new instance of the Voxar3DControl class with the specified preferences.
        /// </summary>
        /// <param name="preferences">The preferences to initialize the control with.</param>
        public Voxar3DControl(IMprPreferences preferences)
            : base(preferences)
        {
            // The static counter is shared by every instance and changed atomically. Only the step
            // from 0 to 1 registers the filter, so two controls created one after another register
            // it once. Dispose revokes it when the count falls back to 0.
            if (Interlocked.Increment(ref _instanceCount) == 1)
            {
                MessageFilter.Register();
            }

            // The factory builds the component with a US English phrase book. The created control
            // comes back through the out parameter into _voxarControl; the empty strings and false
            // or zero flags are passed exactly as shown.
            Voxar3D6_Client_Visual_Factory fact = new Voxar3D6_Client_Visual_Factory();
            IPvPhraseBook phrase = new Voxar3D6_PhraseBookUSEnglish();
            string fNull = string.Empty;
            IPvMethodResult result = null;

            // The result out parameter is written by each interop call in the constructor but is
            // never examined, so a reported failure that does not throw goes unnoticed here.
            fact.CreateWithLocale(null, (Voxar3D6_PhraseBookUSEnglish)phrase, fNull, fNull, fNull, false, false,
                          false, 0, out _voxarControl, out result);

            // Reading this.Handle makes Windows Forms create the window if it does not exist yet,
            // so the component is created against a real window. The same handle is passed for
            // both arguments.
            _voxarControl.Create((int)this.Handle, (int)this.Handle, out result);

            // OnIdle runs on every application idle pass and asks the component to update its
            // progress drawing. Dispose removes this handler, so a disposed control is no longer
            // polled.
            Application.Idle += OnIdle;

            // Create the loader for loading dicom images
            _loadManager = new LoadManager(IPvImageImporter);
            // The loader's OutOfMemory event is relayed through the private OnOutOfMemory(object,
            // EventArgs) to the base class's parameterless OnOutOfMemory.
            _loadManager.OutOfMemory += OnOutOfMemory;

            // The capture manager's three events are wired before it is advised to the component
            // further down. A callback that arrives right after Advise therefore already finds its
            // handlers.
            _captureManager = new CaptureManager();
            _captureManager.ImageCaptured += OnImageCaptured;
            _captureManager.BeginCapture += OnBeginCapture;
            _captureManager.EndCapture += OnEndCapture;

            // The sink interface GUID is read from the GuidAttribute on IPvCaptureEvents and
            // wrapped in braces before it is passed to Advise. If that attribute were absent,
            // GetCustomAttribute would return null and the Value access would throw.
            Attribute guidAttrib = Attribute.GetCustomAttribute(typeof(IPvCaptureEvents), typeof(GuidAttribute));
            result = null;
            // Registers _captureManager as the capture event sink. The cookie that comes back is
            // kept for the matching UnAdvise in Dispose.
            IPvVisual.Advise(_captureManager, "{" + ((GuidAttribute)guidAttrib).Value + "}", 0, out _captureCookie, out result);
            // Set last, so WndProc and OnIdle start forwarding only after every step above has
            // succeeded. If any earlier step throws, the flag stays false.
            _voxarControlCreated = true;
        }

        // PUBLIC PROPERTIES
     //    ============================================================
        /// <summary>
        /// Gets or sets the default SUV unit type.
        /// </summary>
        public SUVUnitType DefaultSUVUnitType
        {
            get
            {
                // The component reports the unit as a PvVisualDispId in element 0. The three SUV
                // IDs map to Surface, Weight and Mass. Any other ID, or a null array, leaves
                // Unknown.
                object[] propertyValues = GetProperty(VoxarDispatchID.ConfigurationDefaultSUVUnitType);
                SUVUnitType suvUnitType = SUVUnitType.Unknown;
                if (null != propertyValues)
                {
                    switch ((PvVisualDispId)propertyValues[0])
                    {
                        case PvVisualDispId.IDV_MODAL_PRIMARY_UNITS_SUV_BODY_SURFACE_AREA: suvUnitType = SUVUnitType.Surface; break;
                        case PvVisualDispId.IDV_MODAL_PRIMARY_UNITS_SUV_BODY_WEIGHT: suvUnitType = SUVUnitType.Weight; break;
                        case PvVisualDispId.IDV_MODAL_PRIMARY_UNITS_SUV_LEAN_BODY_MASS: suvUnitType = SUVUnitType.Mass; break;
                    }
                }
                return suvUnitType;
            }

            set
            {
                // Values outside Mass, Surface and Weight, such as Unknown, leave IDV_UNDEFINED,
                // which is still sent to the component rather than rejected.
                PvVisualDispId dispId = PvVisualDispId.IDV_UNDEFINED;
                switch (value)
                {
                    case SUVUnitType.Mass: dispId = PvVisualDispId.IDV_MODAL_PRIMARY_UNITS_SUV_LEAN_BODY_MASS; break;
                    case SUVUnitType.Surface: dispId = PvVisualDispId.IDV_MODAL_PRIMARY_UNITS_SUV_BODY_SURFACE_AREA; break;
                    case SUVUnitType.Weight: dispId = PvVisualDispId.IDV_MODAL_PRIMARY_UNITS_SUV_BODY_WEIGHT; break;
                }

                // Each setter wraps its single value in a one-element array, because SetProperty
                // hands an object array to the automation Invoke call by reference.
                object[] propertyValues ={dispId};
                SetProperty(VoxarDispatchID.ConfigurationDefaultSUVUnitType, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the specialized MPR view loaded by default.
        /// </summary>
        public SpecializedMPRView DefaultSpecializedMPRView
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.ConfigurationInitialSpecializedMPRView);
                // A null array means the component supplied no value, so the getter reports
                // Unknown instead of indexing into it.
                if (propertyValues == null)
                {
                    return SpecializedMPRView.Unknown;
                }
                // The raw element is cast straight to SpecializedMPRView, so the enum's numeric
                // values have to match the component's codes for the cast to mean anything.
                return (SpecializedMPRView)propertyValues[0];
            }

            set
            {
                // SetProperty rethrows any component failure as InvalidDispatchIDException.
                // Catching only that type means a rejected default view is ignored, so the viewer
                // still starts; other exception types still escape.
                try
                {
                    object[] propertyValues ={value};
                    SetProperty(VoxarDispatchID.ConfigurationInitialSpecializedMPRView, propertyValues);
                }
                catch (InvalidDispatchIDException)
                {
                    // Allow viewer to start if startup view fails
                }
            }
        }

        /// <summary>
        /// Gets or sets the first available series ID. Series less than the value set will not be available.
        /// </summary>
        public int FirstSeriesIDForCaptures
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.ConfigurationFirstSeriesIdForCaptures);
                // This getter also treats a null first element as missing and returns -1. Without
                // that check, the int unboxing on the next line would throw on null.
                if (propertyValues == null || propertyValues[0] == null)
                {
                    return -1;
                }
                return (int)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.ConfigurationFirstSeriesIdForCaptures, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the 3D rendering method the viewer starts with.
        /// </summary>
        public RenderingMethod3D Startup3DRenderingMethod
        {
            get
            {
                // Like the other enum getters, the first element is cast directly to the enum and
                // Unknown stands in for a missing value.
                object[] propertyValues = GetProperty(VoxarDispatchID.ConfigurationStartup3dRenderingMethod);
                if (propertyValues == null)
                {
                    return RenderingMethod3D.Unknown;
                }
                return (RenderingMethod3D)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.ConfigurationStartup3dRenderingMethod, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the viewing mode to start in.
        /// </summary>
        /// <exception cref="ArgumentException">Thrown when the specified viewing mode is not supported at startup.</exception>
        public ViewingMode StartupViewingMode
        {
            get
            {
                // Reads whatever startup mode the component holds, even one that the setter below
                // would refuse.
                object[] propertyValues = GetProperty(VoxarDispatchID.ConfigurationStartupViewingMode);
                if (propertyValues == null)
                {
                    return ViewingMode.Unknown;
                }
                return (ViewingMode)propertyValues[0];
            }

            set
            {
                // Only these five modes are accepted. Any other value, including MPRStandard, None
                // and Unknown, throws ArgumentException before the component is touched.
                switch (value)
                {
                        // Currently supported startup modes
                    case ViewingMode.Compare2D:
                    case ViewingMode.MPRCrossCurve:
                    case ViewingMode.MPRCurved:
                    case ViewingMode.MPREndoscopic:
                    case ViewingMode.MPROblique:
                        break;
                    default:
                        throw new ArgumentException("Viewing mode not supported at startup!");
                }

                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.ConfigurationStartupViewingMode, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the viewing mode.
        /// </summary>
        public ViewingMode ViewingMode
        {
            get
            {
                ViewingMode status = ViewingMode.Unknown;
                // Each mode is probed in turn and the first running one wins, so the order of
                // checks decides the answer if several report running. With none running the
                // result is Unknown. Every probe is a separate component call, so the last mode
                // costs twelve calls.
                if (IsDispatchActive(VoxarDispatchID.SetViewingModeNone))
                {
                    status = ViewingMode.None;
                }
                else if (IsDispatchActive(VoxarDispatchID.SetViewingMode2DCompare))
                {
                    status = ViewingMode.Compare2D;
                }
                else if (IsDispatchActive(VoxarDispatchID.SetViewingModeMprCrossCurve))
                {
                    status = ViewingMode.MPRCrossCurve;
                }
                else if (IsDispatchActive(VoxarDispatchID.SetViewingModeMprCurved))
                {
                    status = ViewingMode.MPRCurved;
                }
                else if (IsDispatchActive(VoxarDispatchID.SetViewingModeMprEndoscopic))
                {
                    status = ViewingMode.MPREndoscopic;
                }
                else if (IsDispatchActive(VoxarDispatchID.SetViewingModeMprOblique))
                {
                    status = ViewingMode.MPROblique;
                }
                else if (IsDispatchActive(VoxarDispatchID.SetViewingModeMprStandard))
                {
                    status = ViewingMode.MPRStandard;
                }
                else if (IsDispatchActive(VoxarDispatchID.SetViewingModeMprVessel))
                {
                    status = ViewingMode.MPRVessel;
                }
                else if (IsDispatchActive(VoxarDispatchID.SetViewingMode2DReview))
                {
                    status = ViewingMode.Review2D;
                }
                else if (IsDispatchActive(VoxarDispatchID.SetViewingMode3DReview))
                {
                    status = ViewingMode.Review3D;
                }
                else if (IsDispatchActive(VoxarDispatchID.SetViewingMode3DSegmentation))
                {
                    status = ViewingMode.Segmentation3D;
                }
                else if (IsDispatchActive(VoxarDispatchID.SetViewingMode3DTargeted))
                {
                    status = ViewingMode.Targeted3D;
                }
                return status;
            }

            set
            {
                // The ViewingMode value is cast directly to a dispatch ID and sent as a command,
                // so each enum member's number must equal the component's command ID for that
                // mode. ViewModeChanged is raised only if the command does not throw.
                InvokeCommand((VoxarDispatchID)value);
                OnViewModeChanged();
            }
        }

        /// <summary>
        /// Gets or sets the background color.
        /// </summary>
        public BackgroundColor BackgroundColor
        {
            get
            {
                // Background colour is a shared property. Its raw value is cast to
                // BackgroundColor, and a missing value yields Unknown.
                object[] propertyValues = GetProperty(VoxarDispatchID.SharedBackgroundColor);
                if (propertyValues == null)
                {
                    return BackgroundColor.Unknown;
                }
                return (BackgroundColor)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SharedBackgroundColor, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets whether overlays, including cross hairs, labels, and annotations, are emphasized when the overlayed image is active.
        /// </summary>
        public bool EmphasizeLines
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.SharedEmphasizeOverlays);
                if (propertyValues == null)
                {
                    return false;
                }
                // Element 0 is unboxed to bool. A value of any other type would throw
                // InvalidCastException; the other bool getters below follow the same pattern.
                return (bool)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SharedEmphasizeOverlays, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets how the viewing area of the control is split.
        /// </summary>
        public AdvancedImageLayout ImageLayout
        {
            get
            {
                AdvancedImageLayout layout = AdvancedImageLayout.Unknown;
                // Only the 2x2 and 3x1 layout commands are checked. If neither reports running,
                // the layout is Unknown.
                if (IsDispatchActive(VoxarDispatchID.ModalSetLayout2x2))
                {
                    layout = AdvancedImageLayout.TwoByTwo;
                }
                else if (IsDispatchActive(VoxarDispatchID.ModalSetLayout3x1))
                {
                    layout = AdvancedImageLayout.ThreePlusOne;
                }
                return layout;
            }

            set
            {
                // Any value other than TwoByTwo, Unknown included, selects the 3x1 layout, so this
                // setter never rejects an unexpected layout.
                VoxarDispatchID id = (value == AdvancedImageLayout.TwoByTwo) ?
                    VoxarDispatchID.ModalSetLayout2x2 :
                    VoxarDispatchID.ModalSetLayout3x1;
                InvokeCommand(id);
            }
        }

        /// <summary>
        /// Gets or sets the MPR mode.
        /// </summary>
        public MprMode MprMode
        {
            get
            {
                MprMode mprMode = MprMode.None;
                // Tools are probed in a fixed order and the first running one is returned. None
                // means no listed tool is running. RapidScroll is reported from the cine tool ID,
                // matching the mapping in the setter.
                if (IsDispatchActive(VoxarDispatchID.MprToolAlignOrthos))
                {
                    mprMode = MprMode.AlignOrthos;
                }
                else if (IsDispatchActive(VoxarDispatchID.MprToolArrowAnnotation))
                {
                    mprMode = MprMode.ArrowAnnotation;
                }
                else if (IsDispatchActive(VoxarDispatchID.MprToolCapture))
                {
                    mprMode = MprMode.Capture;
                }
                else if (IsDispatchActive(VoxarDispatchID.MprToolCine))
                {
                    mprMode = MprMode.RapidScroll;
                }
                else if (IsDispatchActive(VoxarDispatchID.MprToolMeasureAngle))
                {
                    mprMode = MprMode.MeasureAngle;
                }
                else if (IsDispatchActive(VoxarDispatchID.MprToolMeasureEllipse))
                {
                    mprMode = MprMode.MeasureEllipse;
                }
                else if (IsDispatchActive(VoxarDispatchID.MprToolMeasureLine))
                {
                    mprMode = MprMode.MeasureLine;
                }
                else if (IsDispatchActive(VoxarDispatchID.MprToolPan))
                {
                    mprMode = MprMode.Pan;
                }
                else if (IsDispatchActive(VoxarDispatchID.MprToolTextAnnotation))
                {
                    mprMode = MprMode.TextAnnotation;
                }
                else if (IsDispatchActive(VoxarDispatchID.MprToolWindowLevel))
                {
                    mprMode = MprMode.WindowLevel;
                }
                else if (IsDispatchActive(VoxarDispatchID.MprToolZoom))
                {
                    mprMode = MprMode.Zoom;
                }
                return mprMode;
            }

            set
            {
                VoxarDispatchID? id = null;
                // Each supported tool maps to its tool command. None, or any unlisted value,
                // throws ArgumentException before a command is sent.
                switch (value)
                {
                    case MprMode.ArrowAnnotation: id = VoxarDispatchID.MprToolArrowAnnotation; break;
                    case MprMode.Capture: id = VoxarDispatchID.MprToolCapture; break;
                    case MprMode.AlignOrthos: id = VoxarDispatchID.MprToolAlignOrthos; break;
                    case MprMode.MeasureAngle: id = VoxarDispatchID.MprToolMeasureAngle; break;
                    case MprMode.MeasureEllipse: id = VoxarDispatchID.MprToolMeasureEllipse; break;
                    case MprMode.MeasureLine: id = VoxarDispatchID.MprToolMeasureLine; break;
                    case MprMode.Pan: id = VoxarDispatchID.MprToolPan; break;
                    case MprMode.RapidScroll: id = VoxarDispatchID.MprToolCine; break;
                    case MprMode.TextAnnotation: id = VoxarDispatchID.MprToolTextAnnotation; break;
                    case MprMode.WindowLevel: id = VoxarDispatchID.MprToolWindowLevel; break;
                    case MprMode.Zoom: id = VoxarDispatchID.MprToolZoom; break;
                    default: throw new ArgumentException();
                }

                // The nullable always holds a value here, because every other path has thrown.
                // ToolChanged is raised only after the command succeeds.
                InvokeCommand((VoxarDispatchID)id);
                OnToolChanged();
            }
        }

        /// <summary>
        /// Gets or sets the orientation label format.
        /// </summary>
        public OrientationLabelFormat OrientationLabelFormat
        {
            get
            {
                // The label format is a shared property, read as element 0 and cast to
                // OrientationLabelFormat.
                object[] propertyValues = GetProperty(VoxarDispatchID.SharedOrientationLabelsFormat);
                if (propertyValues == null)
                {
                    return OrientationLabelFormat.Unknown;
                }
                return (OrientationLabelFormat)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SharedOrientationLabelsFormat, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether annotations are shown.
        /// </summary>
        public bool ShowAnnotations
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.SharedShowAnnotations);
                if (propertyValues == null)
                {
                    return false;
                }
                return (bool)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SharedShowAnnotations, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether borders are shown.
        /// </summary>
        public bool ShowBorders
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.SharedShowBorders);
                if (propertyValues == null)
                {
                    return false;
                }
                return (bool)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SharedShowBorders, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether cross hairs are shown.
        /// </summary>
        public bool ShowCrosshairs
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.MprSharedShowCrosshairs);
                if (propertyValues == null)
                {
                    return false;
                }
                return (bool)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.MprSharedShowCrosshairs, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether labels are shown.
        /// </summary>
        public bool ShowLabels
        {
            get
            {
                // ShowLabels is backed by the demographics display property, not a property named
                // for labels.
                object[] propertyValues = GetProperty(VoxarDispatchID.SharedShowDemographics);
                if (propertyValues == null)
                {
                    return false;
                }
                return (bool)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SharedShowDemographics, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a scale is shown.
        /// </summary>
        public bool ShowScale
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.SharedShowScale);
                if (propertyValues == null)
                {
                    return false;
                }
                return (bool)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SharedShowScale, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether titles are shown.
        /// </summary>
        public bool ShowTitles
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.SharedShowTitles);
                if (propertyValues == null)
                {
                    return false;
                }
                return (bool)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SharedShowTitles, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a VOI  outline is shown.
        /// </summary>
        public bool ShowVOIOutline
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.ModalShowVoiOutline);
                if (propertyValues == null)
                {
                    return false;
                }
                return (bool)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.ModalShowVoiOutline, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the millimeter delta between series slices for VR cine tools.
        /// </summary>
        public double CineDeltaMM
        {
            get
            {
                // Returns -1 when the component supplies no value, the same sentinel the other
                // numeric getters use.
                object[] propertyValues = GetProperty(VoxarDispatchID.SeriesDefinitionSeriesIndexMM);
                if (propertyValues == null)
                {
                    return -1;
                }
                return (double)propertyValues[0];
            }

            set
            {
                // The SpecifySeriesIndex command runs before the millimetre value is written, so
                // the value is set only after that command has taken effect. If the command
                // throws, the value is not written.
                InvokeCommand(VoxarDispatchID.SeriesDefinitionSpecifySeriesIndex);
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SeriesDefinitionSeriesIndexMM, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the length of the VR cine tools in millimeters.
        /// </summary>
        /// <value>-1 when slice extent is not available.</value>
        public double CineExtentMM
        {
            get
            {
                // -1 is returned for a missing extent, as the property documentation states.
                object[] propertyValues = GetProperty(VoxarDispatchID.SeriesDefinitionExtentMM);
                if (propertyValues == null)
                {
                    return -1;
                }
                return (double)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SeriesDefinitionExtentMM, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether VR cine tools are in millimeter mode or number of images mode.
        /// </summary>
        public bool CineMode
        {
            get
            {
                // Element 0 is read as a bool. The getter does not say which of the two modes true
                // selects.
                object[] propertyValues = GetProperty(VoxarDispatchID.SeriesDefinitionMode);
                if (propertyValues == null)
                {
                    return false;
                }
                return (bool)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SeriesDefinitionMode, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the number of images for cine mode.
        /// </summary>
        public int CineNumberOfImages
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.SeriesDefinitionNumImages);
                if (propertyValues == null)
                {
                    return -1;
                }
                // Returns -1 when the component supplies no count.
                return (int)propertyValues[0];
            }

            set
            {
                // The SpecifyNumImages command runs before the count is written, in the same order
                // as CineDeltaMM. A failing command leaves the count unwritten.
                InvokeCommand(VoxarDispatchID.SeriesDefinitionSpecifyNumImages);
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SeriesDefinitionNumImages, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the current play mode.
        /// </summary>
        public CinePlayMode CinePlayMode
        {
            get
            {
                CinePlayMode? mode = null;
                // Bounce is checked before Loop. When neither reports running, the getter throws
                // InvalidOperationException instead of returning a default, so callers must be
                // ready for that exception.
                if (IsDispatchActive(VoxarDispatchID.SeriesDefinitionCineBounce))
                {
                    mode = CinePlayMode.Bounce;
                }
                else if (IsDispatchActive(VoxarDispatchID.SeriesDefinitionCineLoop))
                {
                    mode = CinePlayMode.Loop;
                }
                else
                {
                    throw new InvalidOperationException("Operation not valid at this time.");
                }
                return (CinePlayMode)mode;
            }

            set
            {
                VoxarDispatchID? id = null;
                // Only Bounce and Loop map to commands. Any other value throws ArgumentException
                // before anything is sent.
                switch (value)
                {
                    case CinePlayMode.Bounce: id = VoxarDispatchID.SeriesDefinitionCineBounce; break;
                    case CinePlayMode.Loop: id = VoxarDispatchID.SeriesDefinitionCineLoop; break;
                    default: throw new ArgumentException("Unknown cine play mode specified.");
                }

                InvokeCommand((VoxarDispatchID)id);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show cine adjustment controls.
        /// </summary>
        public bool CineShowAdjustmentControls
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.SeriesDefinitionShowAdjustmentControls);
                if (propertyValues == null)
                {
                    return false;
                }
                return (bool)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SeriesDefinitionShowAdjustmentControls, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the cine speed when a cine tool is active.
        /// </summary>
        public int CineSpeed
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.SeriesDefinitionCineSpeed);
                if (propertyValues == null)
                {
                    return -1;
                }
                return (int)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SeriesDefinitionCineSpeed, propertyValues);
            }
        }

        /// <summary>
        /// Gets the demographics summary for the image.
        /// </summary>
        public List<string> DemographicsSummary
        {
            get
            {
                // A new list is built on each read, so changes to the returned list do not reach
                // the component. A null result from the component yields an empty list.
                List<string> result = new List<string>();

                object[] propertyValues = GetProperty(VoxarDispatchID.SharedDemographicsSummary);
                if (propertyValues == null)
                {
                    return result;
                }
                // Every element is cast to string. A null element is added as null, and a
                // non-string element throws InvalidCastException.
                foreach (object temp in propertyValues)
                {
                    result.Add((string)temp);
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the memory usage for the viewer. This is the total number of bytes of memory on the GPU used by the control
        /// for all rendering buffers.
        /// </summary>
        public uint MemoryUsage
        {
            get
            {
                uint size = 0;
                IPvMethodResult result = null;
                // Called directly on the visual interface rather than through the automation
                // helpers, so a failure here is not wrapped in InvalidDispatchIDException. The
                // method result is ignored.
                IPvVisual.MemoryUsage(out size, out result);

                return size;
            }
        }

        /// <summary>
        /// Gets The series instance UID of the primary dataset.
        /// </summary>
        public string PrimaryDatasetSeriesInstanceUID
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.ModalPrimaryDatasetSeriesInstanceUid);
                if (propertyValues == null)
                {
                    // Returns an empty string, not null, when the component supplies no value. The
                    // study UID getter below does the same.
                    return string.Empty;
                }
                return (string)propertyValues[0];
            }
        }

        /// <summary>
        /// Gets the study instance UID of the primary dataset.
        /// </summary>
        public string PrimaryDatasetStudyInstanceUID
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.ModalPrimaryDatasetStudyInstanceUid);
                if (propertyValues == null)
                {
                    return string.Empty;
                }
                return (string)propertyValues[0];
            }
        }

        /// <summary>
        /// Gets or sets the delta used by ortho cine tools.
        /// </summary>
        public double OrthoCineDelta
        {
            get
            {
                // The ortho cine delta is stored under the component's ortho cine index property.
                // It is read and written as a double.
                object[] propertyValues = GetProperty(VoxarDispatchID.MprOrthoCineIndex);
                if (propertyValues == null)
                {
                    return -1;
                }
                return (double)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.MprOrthoCineIndex, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the level value set for the ortho views.
        /// </summary>
        public double OrthoLevel
        {
            get
            {
                // Ortho level and window use the shared properties, while the specialized view has
                // its own level and window IDs further down.
                object[] propertyValues = GetProperty(VoxarDispatchID.SharedLevel);
                if (propertyValues == null)
                {
                    return -1;
                }
                return (double)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SharedLevel, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the window value set for the ortho views.
        /// </summary>
        public double OrthoWindow
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.SharedWindow);
                if (propertyValues == null)
                {
                    return -1;
                }
                return (double)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.SharedWindow, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the zoom percentage set for the ortho views.
        /// </summary>
        public double OrthoZoomPercentage
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.ModalMainZoomPercentage);
                if (propertyValues == null)
                {
                    return -1;
                }
                return (double)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.ModalMainZoomPercentage, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the rotation step angle in degrees.
        /// </summary>
        public int RotationStepDegrees
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.ModalRotationStepDegrees);
                if (propertyValues == null)
                {
                    // Returns 0 rather than -1 when no value comes back.
                    return 0;
                }
                return (int)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.ModalRotationStepDegrees, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the slab rendering method.
        /// </summary>
        /// <exception cref="ArgumentException">Thrown when an unsupported value is set.</exception>
        public SlabRenderingMethod SlabRenderingMethod
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.MprSlabRenderingMethod);
                SlabRenderingMethod rendering = SlabRenderingMethod.Unknown;
                if (propertyValues != null)
                {
                    // The component's slab code is translated to SlabRenderingMethod. Unmatched
                    // codes or a null array give Unknown.
                    switch ((PvMprModalMprSlabRenderingMethod)propertyValues[0])
                    {
                        case PvMprModalMprSlabRenderingMethod.IDV_MPR_MODAL_MPR_SLAB_RENDERING_METHOD_MIP: rendering = SlabRenderingMethod.MIP; break;
                        case PvMprModalMprSlabRenderingMethod.IDV_MPR_MODAL_MPR_SLAB_RENDERING_METHOD_MINIP: rendering = SlabRenderingMethod.MinIP; break;
                        case PvMprModalMprSlabRenderingMethod.IDV_MPR_MODAL_MPR_SLAB_RENDERING_METHOD_AVIP: rendering = SlabRenderingMethod.AvIP; break;
                        case PvMprModalMprSlabRenderingMethod.IDV_MPR_MODAL_MPR_SLAB_RENDERING_METHOD_VR: rendering = SlabRenderingMethod.VR; break;
                    }
                }
                return rendering;
            }

            set
            {
                // Starts from code 0, but every unlisted value throws below, so 0 is never sent.
                PvMprModalMprSlabRenderingMethod method = (PvMprModalMprSlabRenderingMethod)0;
                switch (value)
                {
                    case SlabRenderingMethod.MIP: method = PvMprModalMprSlabRenderingMethod.IDV_MPR_MODAL_MPR_SLAB_RENDERING_METHOD_MIP; break;
                    case SlabRenderingMethod.MinIP: method = PvMprModalMprSlabRenderingMethod.IDV_MPR_MODAL_MPR_SLAB_RENDERING_METHOD_MINIP; break;
                    case SlabRenderingMethod.AvIP: method = PvMprModalMprSlabRenderingMethod.IDV_MPR_MODAL_MPR_SLAB_RENDERING_METHOD_AVIP; break;
                    case SlabRenderingMethod.VR: method = PvMprModalMprSlabRenderingMethod.IDV_MPR_MODAL_MPR_SLAB_RENDERING_METHOD_VR; break;
                    default: throw new ArgumentException();
                }

                // Preferences is updated before the component. If SetProperty then throws, the
                // preference already holds the new value. OnPreferenceChanged case 18 also goes
                // through here, writing the preference's own value back into Preferences.
                Preferences.SlabRenderingMethod = value;
                object[] propertyValues ={method};
                SetProperty(VoxarDispatchID.MprSlabRenderingMethod, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the slab thickness.
        /// </summary>
        public double SlabThickness
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.MprSlabThickness);
                if (propertyValues == null)
                {
                    return -1;
                }
                return (double)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                // Thickness is written as given. No range check is made here, so any limits are
                // the component's to enforce.
                SetProperty(VoxarDispatchID.MprSlabThickness, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the amount of change for specialized MPR cine tools.
        /// </summary>
        public double SpecializedCineDelta
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.MprSpecializedCineIndex);
                if (propertyValues == null)
                {
                    return -1;
                }
                return (double)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.MprSpecializedCineIndex, propertyValues);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the specialized MPR view is present.
        /// </summary>
        public bool SpecializedIsPresent
        {
            get
            {
                // Read-only: the component decides whether a specialized view exists, and a
                // missing value reads as false.
                object[] propertyValues = GetProperty(VoxarDispatchID.MprSpecializedIsPresent);
                if (propertyValues == null)
                {
                    return false;
                }
                return (bool)propertyValues[0];
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the specialized MPR view is a slab.
        /// </summary>
        public bool SpecializedIsSlab
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.MprSpecializedIsSlab);
                if (propertyValues == null)
                {
                    return false;
                }
                return (bool)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.MprSpecializedIsSlab, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the level value set for the specialized view.
        /// </summary>
        public double SpecializedLevel
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.MprSharedSpecializedLevel);
                if (propertyValues == null)
                {
                    return -1;
                }
                return (double)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.MprSharedSpecializedLevel, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the set orientation for the specialized MPR view.
        /// </summary>
        public bool SpecializedOrientationAutoApplyDefault
        {
            get
            {
                // The getter reports whether the default-orientation command is running. The
                // setter writes a separate auto-apply property, so the value read back need not be
                // the value last written.
                return IsDispatchActive(VoxarDispatchID.MprSpecializedOrientationDefault);
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.MprSpecializedOrientationAutoApplyDefault, propertyValues);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the specialized VR slab is shaded.
        /// </summary>
        public bool SpecializedVrSlabIsShaded
        {
            get
            {
                // Read-only. Null from the component is reported as unshaded.
                object[] propertyValues = GetProperty(VoxarDispatchID.MprSpecializedVrSlabIsShaded);
                if (propertyValues == null)
                {
                    return false;
                }
                return (bool)propertyValues[0];
            }
        }

        /// <summary>
        /// Gets or sets the window value set for the specialized view.
        /// </summary>
        public double SpecializedWindow
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.MprSharedSpecializedWindow);
                if (propertyValues == null)
                {
                    return -1;
                }
                return (double)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.MprSharedSpecializedWindow, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets the zoom percentage set for the specialized view.
        /// </summary>
        public double SpecializedZoomPercentage
        {
            get
            {
                object[] propertyValues = GetProperty(VoxarDispatchID.MprSpecializedZoomPercentage);
                if (propertyValues == null)
                {
                    return -1;
                }
                return (double)propertyValues[0];
            }

            set
            {
                object[] propertyValues ={value};
                SetProperty(VoxarDispatchID.MprSpecializedZoomPercentage, propertyValues);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the current VR shading mode.
        /// </summary>
        public VrShading VrShading
        {
            get
            {
                VrShading mode = VrShading.Unknown;
                // Shading modes are probed from None to SpecularVeryHigh. The first running one
                // wins, and Unknown means none matched.
                if (IsDispatchActive(VoxarDispatchID.ModalShadingNone))
                {
                    mode = VrShading.None;
                }
                else if (IsDispatchActive(VoxarDispatchID.ModalShadingSpecularOff))
                {
                    mode = VrShading.SpecularOff;
                }
                else if (IsDispatchActive(VoxarDispatchID.ModalShadingSpecularLow))
                {
                    mode = VrShading.SpecularLow;
                }
                else if (IsDispatchActive(VoxarDispatchID.ModalShadingSpecularMedium))
                {
                    mode = VrShading.SpecularMedium;
                }
                else if (IsDispatchActive(VoxarDispatchID.ModalShadingSpecularHigh))
                {
                    mode = VrShading.SpecularHigh;
                }
                else if (IsDispatchActive(VoxarDispatchID.ModalShadingSpecularVeryHigh))
                {
                    mode = VrShading.SpecularVeryHigh;
                }
                return mode;
            }

            set
            {
                VoxarDispatchID? id = null;
                // Each VrShading value maps to its shading command. Unknown or any other value
                // throws ArgumentException.
                switch (value)
                {
                    case VrShading.None: id = VoxarDispatchID.ModalShadingNone; break;
                    case VrShading.SpecularOff: id = VoxarDispatchID.ModalShadingSpecularOff; break;
                    case VrShading.SpecularLow: id = VoxarDispatchID.ModalShadingSpecularLow; break;
                    case VrShading.SpecularMedium: id = VoxarDispatchID.ModalShadingSpecularMedium; break;
                    case VrShading.SpecularHigh: id = VoxarDispatchID.ModalShadingSpecularHigh; break;
                    case VrShading.SpecularVeryHigh: id = VoxarDispatchID.ModalShadingSpecularVeryHigh; break;
                    default: throw new ArgumentException();
                }
                InvokeCommand((VoxarDispatchID)id);
            }
        }

        internal IPvControl2 IPvControl
        {
            get
            {
                // After Dispose sets _voxarControl to null, every property, command and interface
                // accessor below reaches this check and throws with the localized message.
                if (_voxarControl == null)
                {
                    throw new Exception(Strings.Voxar3DControl_AccessNullComponent);
                }
                return _voxarControl;
            }
        }

        internal IPvImageImporter3 IPvImageImporter
        {
            get
            {
                // The importer, visual and automation interfaces are all obtained by casting the
                // same component object. Each cast on a COM object queries for that interface and
                // throws InvalidCastException if the object does not implement it.
                return (IPvImageImporter3)IPvControl;
            }
        }

        internal IPvVisual2 IPvVisual
        {
            get
            {
                return (IPvVisual2)IPvControl;
            }
        }

        internal IPvAutomation2 IPvAutomation
        {
            get
            {
                return (IPvAutomation2)IPvControl;
            }
        }

        // Methods
     //    ============================================================
        /// <summary>
        /// Clears the content of the control.
        /// </summary>
        public void ClearContent()
        {
            // Clear the data
            IPvMethodResult result = null;
            // The result is returned through the out parameter but not inspected, so only a thrown
            // exception signals failure.
            IPvVisual.ClearContent(out result);
        }

        protected override void Dispose(bool disposing)
        {
            // The unadvise steps run only when disposing, and before the reference is cleared,
            // because IPvImageImporter and IPvVisual throw once _voxarControl is null.
            if (disposing)
            {
                // Unadvise during dispose per instructions in the docs
                IPvMethodResult unadviseResult = null;
                IPvImageImporter.UnAdvise(out unadviseResult);

                // Unadvise the capture manager
                IPvVisual.UnAdvise(_captureCookie, out unadviseResult);

                // Reaching 0 means this was the last live instance, so the filter registered by
                // the first constructor is revoked.
                if (Interlocked.Decrement(ref _instanceCount) == 0)
                {
                    MessageFilter.Revoke();
                }

                // Detaching the handlers stops the capture manager from calling back into this
                // control after disposal.
                if (_captureManager != null)
                {
                    _captureManager.ImageCaptured -= OnImageCaptured;
                    _captureManager.BeginCapture -= OnBeginCapture;
                    _captureManager.EndCapture -= OnEndCapture;
                }

                Application.Idle -= OnIdle;

                // Clearing the reference makes later accessor calls throw. Clearing the flag stops
                // WndProc and OnIdle from forwarding.
                _voxarControl = null;
                _voxarControlCreated = false;
            }
            // base.Dispose runs on both paths. On the finalizer path (disposing false), none of
            // the unadvise or counter steps above run.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Loads DICOM files into the control.
        /// </summary>
        /// <param name="fileNames">Full file paths for the dicom files to be loaded.</param>
        public void LoadDicomFiles(string[] fileNames)
        {
            try
            {
                // The first path sets the capture directory. An empty array throws
                // IndexOutOfRangeException here, which the catch below wraps.
                FileInfo info = new FileInfo(fileNames[0]);
                _captureManager.CaptureDirectory = info.DirectoryName;

                // Begin the loading process
                _loadManager.LoadImages(fileNames);

                // OnImagesLoaded is raised only after LoadImages returns without throwing. An
                // exception from its handlers is wrapped as well.
                OnImagesLoaded();
            }
            catch (Exception ex)
            {
                // Every exception, COM or not, is rewrapped in an ApplicationException whose
                // message comes from GetErrorString, with the original kept as the inner
                // exception. A non-COM exception reads "Error 0: Unknown error".
                throw new ApplicationException(GetErrorString(ex), ex);
            }
        }

        /// <summary>
        /// Loads dicom images into the control.
        /// </summary>
        /// <param name="images">The images to be loaded.</param>
        public void LoadDicomImages(ImageDicomFileDocumentViewModel[] images)
        {
            try
            {
                // The capture directory comes from the cached file path of the first image's
                // document. The double cast requires the view model's Model to be a
                // DicomFileDocument; a null or empty array fails here and is wrapped below.
                FileInfo info = new FileInfo(((DicomFileDocument)((ImageViewModel)images[0]).Model).CachedFilePath);
                _captureManager.CaptureDirectory = info.DirectoryName;

                // Begin the loading process
                _loadManager.LoadImages(images);

                OnImagesLoaded();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetErrorString(ex), ex);
            }
        }

        /// <summary>
        /// Resets the Voxar3DControl.
        /// </summary>
        public void ResetAll()
        {
            InvokeCommand(VoxarDispatchID.MprResetAll);
            // OnResetControl is raised only after the reset command succeeds.
            OnResetControl();
        }

        /// <summary>
        /// Gets a value indicating whether the specified dispatch ID is enabled.
        /// </summary>
        /// <param name="id">The dispatch ID.</param>
        /// <returns>Denotes whether the dispatch id is enabled.</returns>
        public bool IsDispatchEnabled(VoxarDispatchID id)
        {
            // Tests only the enabled bit of the status flags, so a command can be enabled without
            // running, and running without this check passing.
            return ((GetDispatchStatus(id) & eDispStatus.DISP_STATUS_ENABLED) != 0);
        }

        /// <summary>
        /// Gets a value indicating whether the specified dispatch ID is active.
        /// </summary>
        /// <param name="id">The dispatch ID.</param>
        /// <returns>Denotes whether the dispatch id is active.</returns>
        public bool IsDispatchActive(VoxarDispatchID id)
        {
            // Active means the running bit is set. The mode getters above rely on this to find the
            // current viewing mode, tool, layout, play mode and shading.
            return ((GetDispatchStatus(id) & eDispStatus.DISP_STATUS_RUNNING) != 0);
        }

        /// <summary>
        /// Captures the DICOM image created by a cine session.
        /// </summary>
        public void CineCapture()
        {
            InvokeCommand(VoxarDispatchID.SeriesDefinitionCapture);
        }

        /// <summary>
        /// Moves to the specified position in the Voxar3D internal cine slice.
        /// </summary>
        /// <param name="position">The position to move to in the Voxar3D internal cine slice.</param>
        /// <exception cref="ArgumentException">Thrown when the position is invalid.</exception>
        public void CineJump(CineJumpPosition position)
        {
            VoxarDispatchID id;
            // Only First and Last are valid. Other values throw before a command is sent.
            switch (position)
            {
                case CineJumpPosition.First: id = VoxarDispatchID.SeriesDefinitionCineJumpToFirst; break;
                case CineJumpPosition.Last: id = VoxarDispatchID.SeriesDefinitionCineJumpToLast; break;
                default: throw new ArgumentException("Unknown cine jump position.");
            }

            InvokeCommand(id);
        }

        /// <summary>
        /// Plays the cine using the specified direction.
        /// </summary>
        /// <param name="direction">The direction to move the cine (forward or backward).</param>
        /// <exception cref="ArgumentException">Thrown when an invalid direction is specified.</exception>
        public void CinePlay(CinePlayDirection direction)
        {
            VoxarDispatchID id;
            // Forward and Backward are separate play-direction commands. Other values throw before
            // a command is sent.
            switch (direction)
            {
                case CinePlayDirection.Forward: id = VoxarDispatchID.SeriesDefinitionCineSetPlayDirectionForward; break;
                case CinePlayDirection.Backward: id = VoxarDispatchID.SeriesDefinitionCineSetPlayDirectionBackward; break;
                default: throw new ArgumentException("Unknown cine play direction.");
            }

            InvokeCommand(id);
        }

        /// <summary>
        /// Plays the cine using the specified direction and mode.
        /// </summary>
        /// <param name="direction">The direction to move the cine (forward or backward).</param>
        /// <param name="mode">The cine mode to use (loop or bounce).</param>
        public void CinePlay(CinePlayDirection direction, CinePlayMode mode)
        {
            // The mode is set before the direction. An invalid mode throws ArgumentException from
            // the CinePlayMode setter, and playback is then not started.
            CinePlayMode = mode;
            CinePlay(direction);
        }

        /// <summary>
        /// Spans the length of the current cine session from the first to last image.
        /// </summary>
        public void CineSpanWholeVolume()
        {
            // Resets the cine extent to the component's default to cover the whole series.
            InvokeCommand(VoxarDispatchID.SeriesDefinitionSetExtentDefault);
        }

        /// <summary>
        /// Stops the current cine session.
        /// </summary>
        public void CineStop()
        {
            // Stopping is sent as a play-direction command, the same family CinePlay uses for
            // Forward and Backward.
            InvokeCommand(VoxarDispatchID.SeriesDefinitionCineSetPlayDirectionStop);
        }

        /// <summary>
        /// Aligns the ortho views using the specified alignment strategy.
        /// </summary>
        /// <param name="alignment">The alignment strategy to use.</param>
        public void AlignOrthoViews(AlignOrthos alignment)
        {
            // The AlignOrthos value is cast directly to a dispatch ID, so its members must carry
            // the component's command numbers.
            InvokeCommand((VoxarDispatchID)alignment);
        }

        /// <summary>
        /// Inverts the window and level of the active image.
        /// </summary>
        public void InvertWindowLevel()
        {
            InvokeCommand(VoxarDispatchID.SharedInvertWL);
        }

        /// <summary>
        /// Pans the ortho views so that the crosshair positions are at the centers of the views.
        /// </summary>
        public void PanToCrosshairs()
        {
            InvokeCommand(VoxarDispatchID.MprModalPanToCrosshairs);
        }

        /// <summary>
        /// Rotates the specified ortho view using the current rotation step angle.
        /// </summary>
        /// <param name="rotation">The view to be rotated.</param>
        public void Rotate(MPRViewRotation rotation)
        {
            // As with AlignOrthoViews, the MPRViewRotation value is used directly as the dispatch
            // ID. The step angle comes from RotationStepDegrees.
            InvokeCommand((VoxarDispatchID)rotation);
        }

        /// <summary>
        /// Reverses the view for the specialized MPR views.
        /// </summary>
        public void SpecializedReverseOrder()
        {
            InvokeCommand(VoxarDispatchID.MprSpecializedReverseOrder);
        }

        /// <summary>
        /// Requests that the ortho views zoom on the full series.
        /// </summary>
        public void ZoomOrthosShowSeries()
        {
            InvokeCommand(VoxarDispatchID.MprZoomOrthosShowSeries);
        }

        /// <summary>
        /// Requests that the ortho views zoom to the extents of the most recent VOI .
        /// </summary>
        public void ZoomOrthosShowVOI()
        {
            InvokeCommand(VoxarDispatchID.MprZoomOrthosShowVOI);
        }

        /// <summary>
        /// Requests that the ortho views zoom to the extents of the current slices.
        /// </summary>
        public void ZoomOrthosShowWholeSlice()
        {
            InvokeCommand(VoxarDispatchID.MprZoomOrhtosShowWholeSlice);
        }

        /// <summary>
        /// Requests that the specialized MPR views zoom to the extents of the most recent VOI.
        /// </summary>
        public void ZoomSpecializedShowVOI()
        {
            InvokeCommand(VoxarDispatchID.MprZoomSpecializedShowVOI);
        }

        /// <summary>
        /// Requests that the specialized MPR views zoom to the extents of the current slices.
        /// </summary>
        public void ZoomSpecializedShowWholeSlice()
        {
            InvokeCommand(VoxarDispatchID.MprZoomSpecializedShowWholeSlice);
        }

        public void Redo()
        {
            // Redo and Undo are plain modal commands. A failure surfaces as
            // InvalidDispatchIDException from InvokeCommand.
            InvokeCommand(VoxarDispatchID.ModalRedo);
        }

        public void Undo()
        {
            InvokeCommand(VoxarDispatchID.ModalUndo);
        }

        // Events
     //    ============================================================
        /// <summary>
        /// Indicates that the current tool has changed.
        /// </summary>
        public event EventHandler ToolChanged;

        /// <summary>
        /// Indicates that the current view mode has changed.
        /// </summary>
        public event EventHandler ViewModeChanged;

        private void OnIdle(object sender, EventArgs e)
        {
            // Until the constructor completes, and after Dispose, idle passes do nothing.
            // Otherwise the component is asked to draw its progress state on every idle, and both
            // out results are discarded.
            if (_voxarControlCreated)
            {
                bool result;
                IPvMethodResult methodResult;
                IPvVisual.ProgressDrawState(out result, out methodResult);
            }
        }

        private void OnOutOfMemory(object sender, EventArgs e)
        {
            // Adapts the loader's event signature to the base class's parameterless OnOutOfMemory.
            OnOutOfMemory();
        }

        protected override void OnPreferenceChanged(int preference)
        {
            // The base class handles the change first. This override then pushes the matching
            // preference value into the component.
            base.OnPreferenceChanged(preference);
            try
            {
                // Each handled preference number copies one Preferences value into the matching
                // property: for example, 1 goes to BackgroundColor and 19 to VrShading. Numbers
                // not listed, such as 2 and 3, are ignored here. The empty catch below swallows
                // any setter exception, so a rejected value never reaches the caller.
                switch (preference)
                {
                    case 1:
                        {
                            BackgroundColor = Preferences.BackgroundColor;
                            break;
                        }

                    case 4:
                        {
                            DefaultSpecializedMPRView = Preferences.DefaultSpecializedMPRView;
                            break;
                        }

                    case 5:
                        {
                            EmphasizeLines = Preferences.EmphasizeLines;
                            break;
                        }

                    case 6:
                        {
                            ImageLayout = Preferences.ImageLayout;
                            break;
                        }

                    case 7:
                        {
                            OrientationLabelFormat = Preferences.OrientationLabelFormat;
                            break;
                        }

                    case 8:
                        {
                            RotationStepDegrees = Preferences.RotationStepDegrees;
                            break;
                        }

                    case 9:
                        {
                            ShowAnnotations = Preferences.ShowAnnotations;
                            break;
                        }

                    case 10:
                        {
                            ShowBorders = Preferences.ShowBorders;
                            break;
                        }

                    case 11:
                        {
                            ShowCrosshairs = Preferences.ShowCrosshairs;
                            break;
                        }
                        
                    case 12:
                        {
                            ShowLabels = Preferences.ShowLabels;
                            break;
                        }

                    case 13:
                        {
                            ShowScale = Preferences.ShowScale;
                            break;
                        }

                    case 14:
                        {
                            ShowTitles = Preferences.ShowTitles;
                            break;
                        }

                    case 15:
                        {
                            ShowVOIOutline = Preferences.ShowVoiOutline;
                            break;
                        }

                    case 16:
                        {
                            OrthoCineDelta = Preferences.OrthoDeltaMM;
                            break;
                        }

                    case 17:
                        {
                            SpecializedCineDelta = Preferences.SpecializedDeltaMM;
                            break;
                        }

                    case 18:
                        {
                            // Going through the property setter also writes the value back into
                            // Preferences.SlabRenderingMethod.
                            SlabRenderingMethod = Preferences.SlabRenderingMethod;
                            break;
                        }

                    case 19:
                        {
                            VrShading = Preferences.VRShading;
                            break;
                        }
                }
            }
            catch {}
        }

        protected virtual void OnToolChanged()
        {
            // Raised by the MprMode setter after a successful tool command. Nothing happens
            // without subscribers.
            if (ToolChanged != null)
            {
                ToolChanged(this, EventArgs.Empty);
            }
        }

        protected virtual void OnViewModeChanged()
        {
            // Raised by the ViewingMode setter after the mode command succeeds.
            if (ViewModeChanged != null)
            {
                ViewModeChanged(this, EventArgs.Empty);
            }
        }

        // PROTECTED METHODS
     //    ============================================================
        protected void SetProperty(VoxarDispatchID id, object[] propertyValues)
        {
            // The caller's array reference is copied into a local that is passed by ref, so Invoke
            // may reassign the local without changing the caller's variable.
            object[] returnValues = propertyValues;
            object[] errorParams = null;

            try
            {
                IPvMethodResult result = null;
                // The set-property message type plus the dispatch ID tell the component which
                // setting to change. The values travel in the ref array.
                IPvAutomation.Invoke((uint)MessageType.MESSAGE_SET_PROPERTY, (uint)id, ref returnValues, out errorParams, out result);
            }
            catch (Exception e)
            {
                // Any failure, including a COMException, becomes an InvalidDispatchIDException
                // naming the ID, with the original as the inner exception.
                // DefaultSpecializedMPRView relies on this type to ignore failures.
                throw new InvalidDispatchIDException(string.Format("The component failed to set property {0}.", id.ToString()), e);
            }
        }

        private object[] GetProperty(VoxarDispatchID id)
        {
            object[] returnValues = null;
            object[] errorParams = null;

            try
            {
                IPvMethodResult result = null;
                // Nothing is sent in. The values come back through the out array that this method
                // returns.
                IPvAutomation.Invoke((uint)MessageType.MESSAGE_GET_PROPERTY, (uint)id, ref returnValues, out errorParams, out result);
            }
            catch (Exception exception)
            {
                errorParams = null;

                throw new InvalidDispatchIDException(string.Format("The component failed to get property {0}.", id.ToString()), exception);
            }

            // Returns the array Invoke wrote to its errorParams out parameter. Getters read their
            // value from element 0 and treat null as no value, falling back to their sentinels.
            return errorParams;
        }

        private void InvokeCommand(VoxarDispatchID id)
        {
            object[] returnValues = null;
            object[] errorParams = null;

            try
            {
                IPvMethodResult result = null;
                // Commands carry no values, so the ref array starts and stays null.
                IPvAutomation.Invoke((uint)MessageType.MESSAGE_COMMAND, (uint)id, ref returnValues, out errorParams, out result);
            }
            catch (Exception exception)
            {
                errorParams = null;

                // Command failures are wrapped the same way as property failures, so callers catch
                // one exception type for both.
                throw new InvalidDispatchIDException(string.Format("Command failed for the component {0}.", id.ToString()), exception);
            }
        }

        public eDispStatus GetDispatchStatus(VoxarDispatchID id)
        {
            eDispStatus status = 0;
            IPvMethodResult result = null;
            // There is no try block here, so a COM failure from GetDispatchStatus propagates
            // unwrapped to IsDispatchEnabled, IsDispatchActive and every mode getter that uses
            // them.
            IPvAutomation.GetDispatchStatus((uint)id, out status, out result);
            return status;
        }

        /// <summary>
        /// Called prior to dispatching a Windows message to the viewer's windows message handler.
        /// </summary>
        /// <param name="msg">The message to dispatch.</param>
        /// <returns>Denotes whether the message should be dispatched to the viewer.</returns>
        protected virtual bool PreprocessMessage(ref Message msg)
        {
            // Returning true keeps a message from the component, and the default false lets every
            // message through. WndProc still hands the message to the base class either way.
            return false;
        }

        protected override void WndProc(ref Message msg)
        {
            if (_voxarControlCreated)
            {
                try
                {
                    // This one message number is answered with a result of 1 and returns early,
                    // skipping both the component and base.WndProc.
                    if (msg.Msg == 0x20)
                    {
                        msg.Result = new IntPtr(1);
                        return;
                    }

                    // The component's eaten flag is ignored: base.WndProc runs for the message
                    // whether or not the component handled it.
                    if (!PreprocessMessage(ref msg))
                    {
                        // Dispatch the message to the viewer's windows message handler.
                        DispatchMessageToVoxar3D(msg);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the component are absorbed, so the base window procedure
                    // still runs and message handling continues.
                    _ = ex.Message;
                }
            }

            // Runs for every message except the early return above, including messages before the
            // component exists and after disposal.
            base.WndProc(ref msg);
        }

        protected bool DispatchMessageToVoxar3D(Message msg)
        {
            bool eaten = false;
            IPvMethodResult result = null;
            // WParam and LParam are narrowed to int for the interop call. The eaten flag reports
            // whether the component handled the message.
            IPvControl.Handle((uint)msg.Msg, (int)msg.WParam, (int)msg.LParam, out eaten, out result);
            return eaten;
        }

        // Private methods
     //    ============================================================
        private static string GetErrorString(Exception ex)
        {
            int errorCode = 0;
            // Only a COMException carries an error code. Any other exception leaves errorCode at
            // 0.
            if (ex is COMException)
            {
                errorCode = ((COMException)ex).ErrorCode;
            }

            string errorString = "";
            unchecked
            {
                // The code is offset from a fixed base in unchecked arithmetic, so subtracting the
                // negative value cannot raise an overflow check. Example: ErrorCode 0x80040414
                // gives offset 20, "Insufficient Images". Code 0 from a non-COM exception gives
                // 2147220480, which falls to "Unknown error".
                switch (errorCode - (int)0x80040400L)
                {
                    // Offsets 0, 1 and 2 all produce the same cancellation message.
                    case 0:
                    case 1:
                    case 2: errorString = "User Cancelled Loading"; break;
                    case 20: errorString = "Insufficient Images"; break;
                    case 30: errorString = "Images do not group to a single study"; break;
                    case 31: errorString = "Images do not group to a single series"; break;
                    case 32: errorString = "Images do not group to a single subseries"; break;
                    case 33: errorString = "Images do not group to a single scan"; break;
                    default: errorString = "Unknown error"; break;
                }
            }

            // The code is printed in lowercase hexadecimal. A negative int prints as its 32-bit
            // two's-complement digits, for example 80040414, and 0 prints as 0.
            return string.Format("Error {0:x}: {1}", errorCode, errorString);
        }
    }
}
