/*
 * Shows one display set as a 3D volume inside a viewer image box. When the display set changes and
 * its document is already loaded, LoadImages checks that no image is still streaming and then runs
 * RetrieveImages on a thread-pool thread through an asynchronous delegate. OnImagesRetrieved moves
 * back to the UI thread, and Load3DControl then builds a new graphics provider, sets the licensed
 * features, and creates the 3D container with overlay labels, stored annotations and window/level
 * presets. The fields _docsToLoad, _labels, _seriesUIDs and _cancelEvent carry state between these
 * steps. Before a display set is swapped out, the control's annotations are written back to the
 * study's annotation manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using Meltavex.Pacs.Documents;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing;
using Meltavex.PACS.Graphics.Drawing.Controls;
using System.Collections;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Services;
using Meltavex.Instrumentation;
using ImageLoader = Meltavex.PACS.Graphics.Drawing.ImageLoader;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{

    /// <summary>
    /// An ImageBox that renders a 3D volume with MPR and MIP capabilities.
    /// </summary>
    internal class NR3dImageBox : MipMprImageBox
    {

        /// <summary>
        /// Identifiers of one display set, collected in LoadAnnotations. The annotation helpers use
        /// them as the key set when they read, add or remove 3D annotations through the annotation
        /// manager.
        /// </summary>
        private class SeriesUIDs
        {
            public Uid SeriesInstanceUID;
            public IList<Uid> SopInstanceUIDs;
            public Meltavex.Common.DicomData.AbstractSyntax SopClassUID;
        }

        /// <summary>
        /// Command code matched in PerformOperation, where a command with this value routes to
        /// ChooseItemLayout.
        /// </summary>
        private const uint SeriesLayoutCommand = 1;

        /// <summary>
        /// Set in HandleStatusChanged when any document being loaded reports Cancelling. While it
        /// is true, status changes no longer start LoadImages.
        /// </summary>
        private bool _wasStateCancelled = false;

        /// <summary>
        /// The hosted 3D view. It is null until Load3DControl runs and null again after
        /// Clear3DControl, so every member that uses it checks for null first.
        /// </summary>
        protected IContainer3D _3dControl;
        /// <summary>
        /// Part of the client area used to place message panels and, if the control is not docked,
        /// the control itself. Update3dControlBounds computes it and it is Empty when no screen
        /// overlaps the box.
        /// </summary>
        protected Rectangle _3dCtrlBounds = Rectangle.Empty;

        /// <summary>
        /// Signalled in Dispose so a running RetrieveImages stops at its next check.
        /// OnImagesRetrieved resets it after a successful retrieval.
        /// </summary>
        protected ManualResetEvent _cancelEvent = new ManualResetEvent(false);
        /// <summary>
        /// Display sets to load. OnDisplaySetChanged clears it and adds at most one, and LoadImages
        /// refuses any count other than one.
        /// </summary>
        protected List<DisplaySetDocumentViewModel> _docsToLoad = new List<DisplaySetDocumentViewModel>();
        /// <summary>
        /// Rendering provider owned by this box. Setup3D disposes and replaces it each time it
        /// runs, and Dispose releases it.
        /// </summary>
        protected IGraphicsProvider _graphicsProvider;
        /// <summary>
        /// Kept so that OnImagesRetrieved can call EndInvoke on the same delegate instance that
        /// started the retrieval.
        /// </summary>
        protected RetrieveImagesDelegate _retrieveImages;

        /// <summary>
        /// Construct a new NR3dImageBox control.
        /// </summary>
        public NR3dImageBox()
        {
            // The event is reached through the type rather than an instance, so the subscription
            // keeps this box referenced until Dispose removes the same handler.
            DicomImageView.HideAllAnnotationsChanged += new DicomImageView.BoolValueChanged(DicomImageView_HideAllAnnotationsChanged);
        }

        /// <summary>
        /// Asynchronously load the selected image.
        /// </summary>
        protected virtual void LoadImages()
        {
            // Errors raised before the background work starts, such as a wrong display set count
            // or a still-locked image from CheckDoneStreaming, are reported, logged as critical
            // and shown in the message panel instead of propagating to the caller.
            try
            {
                if (_docsToLoad.Count != 1)
                {
                    throw new Exception(Strings.R_NR3dImageBox0001);
                }

                // Progress message shown over the 3D area while retrieval runs. Load3DControl
                // closes it once images are ready.
                OpenDisplaySetMessagePanel(Strings.R_ImageFusionBox0002, _3dCtrlBounds);

                CheckDoneStreaming(_docsToLoad);

                _retrieveImages = new RetrieveImagesDelegate(RetrieveImages);
                // RetrieveImages runs on a thread-pool thread. OnImagesRetrieved is called on that
                // same thread when it finishes and re-posts itself to the UI thread.
                _retrieveImages.BeginInvoke(_docsToLoad, _cancelEvent, new AsyncCallback(OnImagesRetrieved), null);
            }
            catch (Exception e)
            {
                e.CreateMeltavexExceptionReport(_docsToLoad, _retrieveImages, DisplaySetDocument);
                DisplaySetDocument.Parent.Model.DocumentData.Datasource.Logging.Error(Strings.UnableToLoadSeries, ErrorSeverity.SystemCritical, e);
                OpenDisplaySetMessagePanel(Strings.UnableToLoadSeries);
            }
        }

        /// <summary>
        /// Builds a new graphics provider for this box's window handle and recomputes the licensed
        /// feature flags. Load3DControl calls it before creating each new 3D container, so the
        /// container always gets a fresh provider.
        /// </summary>
        protected void Setup3D()
        {
            // Ensure we don't leak memory by using the graphics provider from some random other view in the study
            if (_graphicsProvider != null)
            {
                _graphicsProvider.Dispose();
                _graphicsProvider = null;
            }

            // The renderer comes from the machine settings and defaults to DirectX. Because of
            // ToUpper, any value containing DIRECTX in any case selects DirectX 9; every other
            // value, for example "OpenGL", selects OpenGL 2.
            var local = new Meltavex.Common.Configuration.ApplicationSettings();
            var renderer = local.Machine.GetString("Advanced Graphics Renderer", "DirectX").ToUpper();
            if (renderer.Contains("DIRECTX"))
                _graphicsProvider = new PACS.Graphics.DirectX9.GraphicsProvider(false);
            else
                _graphicsProvider = new PACS.Graphics.OpenGL2.GraphicsProvider(false);

            // Uses Handle, so this only works once the box's window exists.
            _graphicsProvider.GetRenderer(Handle);

            // The base flags are assigned rather than OR-ed, which clears features granted by an
            // earlier call before the license checks below add them again.
            Licensing.LicensedFeatures = LicensedFeature.MouseToolsClickAndDrag | LicensedFeature.MouseToolsWindowLevel;

            // Beta mode sets the allowed code quality to Disabled; otherwise it is set to Release.
            if (Pacs.PacsViewer.App.Instance.IsBetaEnabled)
                Licensing.AllowedQuality = CodeQuality.Disabled;
            else
                 Meltavex.PACS.Graphics.Drawing.Licensing.AllowedQuality = CodeQuality.Release;

            // Both the study's data source and the primary archive are consulted. A feature is
            // enabled if either one authorizes it, and the checks skip null entries.
            var sources = new List<PACS.Data.DataSource>
            {
                this.DisplaySetDocument.Parent.Model.DocumentData.Datasource,
                Pacs.PacsViewer.App.Instance.DataSources.PrimaryArchive
            };

            // MPR and 3D are granted together by one license key.
            if (IsLicensed3D(sources))
                Licensing.LicensedFeatures |= LicensedFeature.MPR | LicensedFeature.ThreeD;

            if (IsLicensedVessel(sources))
                Licensing.LicensedFeatures |= LicensedFeature.Vessels;

            if (IsLicensedEndoscopic(sources))
                 Licensing.LicensedFeatures |= LicensedFeature.Endoscopic;
        }
        
        /// <summary>
        /// Returns true at the first non-null source whose license authorizes the 3D key. An empty
        /// sequence, or one holding only nulls, gives false.
        /// </summary>
        public static bool IsLicensed3D(IEnumerable<global::Meltavex.PACS.Data.DataSource> sources)
        {
            foreach (var source in sources)
            {
                if (source != null && source.License.IsAuthorized<string>("Meltavex3D"))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Same scan as IsLicensed3D, but for the vessel analysis key.
        /// </summary>
        public static bool IsLicensedVessel(IEnumerable<global::Meltavex.PACS.Data.DataSource> sources)
        {
            foreach (var source in sources)
            {
                if (source != null && source.License.IsAuthorized<string>("VesselAnalysis"))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Same scan as IsLicensed3D, but for the virtual colonoscopy key.
        /// </summary>
        public static bool IsLicensedEndoscopic(IEnumerable<global::Meltavex.PACS.Data.DataSource> sources)
        {
            foreach (var source in sources)
            {
                if (source != null && source.License.IsAuthorized<string>("VirtualColonoscopy"))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Any exception along the property chain, such as a missing data context or parent, yields
        /// an empty user name instead of failing the caller.
        /// </summary>
        protected string AnnotationUserName
        {
            get
            {
                try
                {
                    return DataContext.Document.Parent.Model.DocumentData.Datasource.UserName;
                }
                catch (Exception)
                {
                    return "";
                } 
            }
        }

        /// <summary>
        /// Annotations added to the control are read-only only when the study is Verified. If the
        /// status cannot be read, the result is false, so annotations stay editable.
        /// </summary>
        protected bool AnnotationReadOnly
        {
            get 
            {
                try
                {
                    return DataContext.Document.Parent.Model.DocumentData.StudyStatus == StudyStatus.Verified;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Runs on the UI thread after retrieval. It closes the progress panel, drops any old
        /// control and builds a new provider, then creates the container with saved preferences,
        /// labels and user name. Images are loaded before annotations, and window/level presets
        /// from the first image are applied last.
        /// </summary>
        private void Load3DControl(List<ImageLoader.DicomDataImageLoader> loaders)
        {
            CloseDisplaySetMessagePanel();

            if (_3dControl != null)
                Clear3DControl();

            Setup3D();

            // DICOM3d control
            _3dControl = DrawingFactory.Create3DContainer(_graphicsProvider);
            _3dControl.Prefs = Preferences.DXFrameworkPrefs;
            // _labels was filled on the worker thread by RetrieveImages from the first image of
            // the display set.
            _3dControl.Labels = _labels;
            _3dControl.User = AnnotationUserName;
            (_3dControl as Control).Dock = DockStyle.Fill;

            // Starts from the global annotation-hiding setting. Later changes arrive through
            // DicomImageView_HideAllAnnotationsChanged.
            _3dControl.ShowAnnotations = !DicomImageView.HideAllAnnotationsInAllViews;

            Update3dControlBounds();

            // Clear3DControl removes these handlers and the child control again.
            _3dControl.ImageCaptured += _3dControl_ImageCaptured;
            _3dControl.AuditCreated += _3dControl_AuditCreated;

            Controls.Add(_3dControl as Control);

            _3dControl.LoadImages(loaders);

            // Besides feeding stored annotations into the control, this rebuilds _seriesUIDs.
            // OnDisplaySetChanging needs that dictionary to write annotations back.
            LoadAnnotations();

            TrySetWindowLevel();
        }

        /// <summary>
        /// Forwards an audit raised by the 3D control to the logging of the first document's data
        /// source. It passes the annotation user name and the context of the first DicomDocument.
        /// </summary>
        private void _3dControl_AuditCreated(object sender, AuditArgs e)
        {
            // Use higher level to get user name
            var document = (DicomFileDocument)this.DisplaySetDocument[0];
            document.DocumentData.Datasource.Logging.Audit(e.Operation, e.Details, AnnotationUserName, ((DicomDocument)this.DataContext.Document[0]).GetContext());
        }

        /// <summary>
        /// Copies the first image's window width and center into the control as presets. The values
        /// are read before the null check, so an exception from indexing, such as an empty display
        /// set, is swallowed with everything else and loading still completes.
        /// </summary>
        private void TrySetWindowLevel()
        {
            try
            {
                var center = DisplaySetDocument[0].ImageView.WindowCenter;
                var width = DisplaySetDocument[0].ImageView.WindowWidth;
                if (_3dControl == null)
                    return;
                _3dControl.WindowLevelManager.UsePresetWindowLevel = true;
                // Width becomes the window preset and center becomes the level preset.
                _3dControl.WindowLevelManager.WindowPreset = width;
                _3dControl.WindowLevelManager.LevelPreset = center;

            }
            catch
            { }
        }
        /// <summary>
        /// Builds the overlay labels for the 3D view from one image's settings. A magnification
        /// label goes bottom-right and a slice thickness label bottom-left, both using the
        /// magnification label's color and font. The image's four corner label lists are then
        /// converted by the overload below.
        /// </summary>
        private IEnumerable<LabelBase> ConvertImageLabels(ImageDocumentViewModel image)
        {
            var points = new List<LabelBase>();

            var magLabel = new MagnificationLabel();
            magLabel.Color = image.MagnificationLabel.Color;
            magLabel.FontSize = image.MagnificationLabel.SelectedFontSize;
            magLabel.FontFamily = image.MagnificationLabel.FontFamily;
            magLabel.Alignment = ContentAlignment.BottomRight;
            magLabel.NewLine = image.MagnificationLabel.NewLine;
            points.Add(magLabel);

            // Add Slice thickness and spacing label
            var spacingLabel = new SliceThicknessLabel();
            spacingLabel.Color = image.MagnificationLabel.Color;
            spacingLabel.FontSize = image.MagnificationLabel.SelectedFontSize;
            spacingLabel.FontFamily = image.MagnificationLabel.FontFamily;
            spacingLabel.Alignment = ContentAlignment.BottomLeft;
            // Always starts on its own line, unlike the magnification label, which follows the
            // image's setting.
            spacingLabel.NewLine = true;

            points.Add(spacingLabel);
            points.AddRange(ConvertImageLabels(image, image.UpperLeftLabels, ContentAlignment.TopLeft));
            points.AddRange(ConvertImageLabels(image, image.UpperRightLabels, ContentAlignment.TopRight));
            points.AddRange(ConvertImageLabels(image, image.LowerLeftLabels, ContentAlignment.BottomLeft));
            points.AddRange(ConvertImageLabels(image, image.LowerRightLabels, ContentAlignment.BottomRight));

            return points;
        }

        /// <summary>
        /// Keeps only DicomImageLabel entries whose Level is not IMAGE, plus window/level labels at
        /// any level. Entries that are not DicomImageLabel are dropped. For example, a non-IMAGE
        /// label becomes a TextLabel with its formatted text, while a WindowLevelDicomImageLabel
        /// becomes a WindowLevelLabel with no text copied.
        /// </summary>
        private IEnumerable<LabelBase> ConvertImageLabels(ImageDocumentViewModel image, ArrayList labelsToConvert, ContentAlignment alignment)
        {
            var points = new List<LabelBase>();
            // The foreach casts each element to ImageLabel, so an element of any other type throws
            // InvalidCastException.
            foreach (ImageLabel label in labelsToConvert)
            {
                var dicomLabel = label as DicomImageLabel;

                // Exclude computed labels, such as S/L, magnification, etc.
                if(dicomLabel != null && (dicomLabel.Level != DicomLabelLevel.IMAGE || dicomLabel as WindowLevelDicomImageLabel != null))
                {
                    // Window/Level is special kind of label
                    var newLabel = dicomLabel as WindowLevelDicomImageLabel != null ? (LabelBase)new WindowLevelLabel() : (LabelBase)new TextLabel();

                    if(newLabel is TextLabel)
                        (newLabel as TextLabel).Text = dicomLabel.FormattedLabel;
                    
                    newLabel.FontSize = dicomLabel.SelectedFontSize; // need to set selected font size after text to make sure it's done right
                    newLabel.Color = dicomLabel.Color;
                    newLabel.FontFamily = dicomLabel.FontFamily;
                    newLabel.Alignment = alignment;
                    newLabel.NewLine = dicomLabel.NewLine;

                    points.Add(newLabel);
                }
            }
            return points;
        }

        /// <summary>
        /// Passes an image captured by the 3D control on to the base class's OnImageCaptured.
        /// </summary>
        protected void _3dControl_ImageCaptured(object sender, ImageCapturedArgs e)
        {
            OnImageCaptured(e.Image);
        }

        /// <summary>
        /// Runs before the display set is replaced. It discards the labels so the next retrieval
        /// rebuilds them from the new first image, then saves the control's current annotations to
        /// the annotation manager. Any failure while saving is ignored so the switch still goes
        /// ahead.
        /// </summary>
        protected override void OnDisplaySetChanging(DisplaySetDocumentViewModel currentView)
        {
            base.OnDisplaySetChanging(currentView);


            if(_labels != null)
            {
                _labels.Clear();
                _labels = null;
            }

            CloseDisplaySetMessagePanel();

            if (_docsToLoad != null && _3dControl != null)
            {
                try
                {
                    string serialized = _3dControl.GetSerializedAnnotations();
                    // A whitespace-only serialization counts as no annotations, so the stored 3D
                    // annotations of each loaded set are removed.
                    if (String.IsNullOrWhiteSpace(serialized))
                    {
                        foreach (var doc in _docsToLoad)
                        {
                            RemoveAllAnnotations(doc);
                        }
                    }
                    else
                    {
                        foreach (var doc in _docsToLoad)
                        {
                            SetSerialized3DAnnotations(currentView, serialized);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // Cleared only after the writes above, because they look up UIDs in this dictionary.
            // LoadAnnotations rebuilds it for the next set.
            _seriesUIDs = null;
        }

        /// <summary>
        /// The base call switches DisplaySetDocument. If no set is selected, preferences are saved,
        /// the control is dropped and a message is shown. Otherwise the new set is subscribed to
        /// and loaded at once only if its document is already Loaded; if not, HandleStatusChanged
        /// starts the load later.
        /// </summary>
        protected override void OnDisplaySetChanged(DisplaySetDocumentViewModel newView)
        {
            // Has to run before _docsToLoad.Clear, which removes the previous documents whose
            // events are unsubscribed here.
            UnsubscribeEvents(); 

            _docsToLoad.Clear();

            base.OnDisplaySetChanged(newView);

            if (DisplaySetDocument == null)
            {
                if (_3dControl != null)
                {
                    // Preferences are copied back so the next control picks them up in
                    // Load3DControl.
                    Preferences.DXFrameworkPrefs = _3dControl.Prefs;
                    Clear3DControl();
                }

                CloseDisplaySetMessagePanel();
                OpenDisplaySetMessagePanel(Strings.NoSeriesSelected, _3dCtrlBounds);
            }
            else
            {
                bool canLoad = true;
                _docsToLoad.Add(DisplaySetDocument);
                SubscribeToDocumentEvents(DisplaySetDocument);

                // Determine whether all displays sets are ready before loading
                if (((DicomDocument)DisplaySetDocument).State != DocumentState.Loaded)
                {
                    canLoad = false;
                }
                if (canLoad)
                {
                    LoadImages();
                }
            }
        }


        /// <summary>
        /// For each display set, records the SOP class and series UID from the first file and the
        /// SOP instance UID of every file. If a control exists, it then adds that set's stored 3D
        /// annotations to it, read-only for verified studies. A set with no files leaves both UIDs
        /// null and the instance list empty.
        /// </summary>
        protected void LoadAnnotations()
        {
            if (_docsToLoad != null)
            {
                if (_seriesUIDs == null)
                    _seriesUIDs = new Dictionary<DisplaySetDocumentViewModel, SeriesUIDs>();
                foreach (var doc in _docsToLoad)
                {
                    var uids = new SeriesUIDs();
                    // The indexer overwrites any existing entry for the same display set instead
                    // of throwing.
                    _seriesUIDs[doc] = uids;

                    // Series Instance UID
                    uids.SopInstanceUIDs = new List<Uid>();
                    foreach (var file in doc.DicomFiles)
                    {
                        if (uids.SopClassUID == null)
                        {
                            var sopClassIOD = file.GetIOD<Meltavex.Common.DicomData.Iod.SOPCommonModuleIOD>();

                            uids.SopClassUID = sopClassIOD.SOPClassUID;
                        }

                        if (uids.SeriesInstanceUID == null)
                        {
                            var seriesIOD = file.GetIOD<Meltavex.Common.DicomData.Iod.GeneralSeriesModuleIOD>();

                            uids.SeriesInstanceUID = seriesIOD.SeriesInstanceUID;
                        }

                        uids.SopInstanceUIDs.Add(file.DocumentData.SOPInstanceUID);
                    }

                    if (_3dControl != null)
                    {
                        foreach (ThreeDAnnotations serial in GetSerialized3DAnnotations(doc))
                        {
                            _3dControl.AddSerializedAnnotation(serial.XMLString, AnnotationReadOnly);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keyed by display set. LoadAnnotations builds it and OnDisplaySetChanging clears it, and
        /// the annotation helpers do nothing for a set that is missing from it.
        /// </summary>
        private Dictionary<DisplaySetDocumentViewModel, SeriesUIDs> _seriesUIDs = null;
        /// <summary>
        /// Overlay labels built from the first image during retrieval. A null value makes
        /// RetrieveImages rebuild them.
        /// </summary>
        private List<LabelBase> _labels;

        private delegate void OnDisplaySetStatusChangedDelegate(DicomDocument study, DocumentState relatedStudies);
        protected delegate void OnImagesRetrievedDelegate(IAsyncResult result);
        protected delegate void UpdateRetrievalDisplayDelegate(int seriesIndex, int seriesCount, int imageIndex, int imageCount); 
        /// <summary>
        /// Has the same signature as RetrieveImages so it can be run through BeginInvoke and
        /// EndInvoke.
        /// </summary>
        protected delegate List<ImageLoader.DicomDataImageLoader> RetrieveImagesDelegate(List<DisplaySetDocumentViewModel> docsToLoad, ManualResetEvent cancelEvent);

        /// <summary>
        /// Status events may arrive on other threads, so the call is re-posted to the UI thread
        /// with the non-blocking BeginInvoke before any loading happens.
        /// </summary>
        protected override void OnDisplaySetStatusChanged(DicomDocument document, DocumentState newStatus)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new OnDisplaySetStatusChangedDelegate(OnDisplaySetStatusChanged), new object[] { document, newStatus });
                return;
            }

            HandleStatusChanged(document, newStatus);
        }

        /// <summary>
        /// Reads state from _docsToLoad rather than from its parameters. Loading starts only when
        /// every document is Loaded and no Cancelling state has been seen. With an empty list
        /// canLoad stays true, and LoadImages then reports the wrong display set count through its
        /// error path.
        /// </summary>
        private void HandleStatusChanged(DicomDocument document, DocumentState newStatus)
        {
            var canLoad = true;
            foreach (DisplaySetDocumentViewModel currentView in _docsToLoad)
            {
                if (((DicomDocument)currentView).State == DocumentState.Cancelling)
                {
                    _wasStateCancelled = true;
                }

            if(((DicomDocument)currentView).State != DocumentState.Loaded)
            {
                    canLoad = false;
                }
            }

            if(!_wasStateCancelled && canLoad)
                LoadImages();
        }

        /// <summary>
        /// Reports 0 when there is no control; the setter is then ignored. Window below follows the
        /// same rule.
        /// </summary>
        public override int Level
        {
            get { return _3dControl != null ? _3dControl.WindowLevelManager.Level : 0; }
            set
            {
                if (_3dControl != null)
                    _3dControl.WindowLevelManager.Level = value;
            }
        }

        public override int Window
        {
            get { return _3dControl != null ? _3dControl.WindowLevelManager.Window : 0; }
            set
            {
                if (_3dControl != null)
                    _3dControl.WindowLevelManager.Window = value;
            }
        }

        /// <summary>
        /// Has no effect in this view, like the flip, rotate and mouse wheel overrides below.
        /// </summary>
        public override void InvertWindowLevel()
        {
        }
        /// <summary>
        /// applyToAll is passed straight to the control's window/level manager.
        /// </summary>
        public override void SetWindowAndLevel(int window, int level, bool applyToAll)
        {
            if (_3dControl != null)
            {
                _3dControl.WindowLevelManager.SetWindowAndLevel(window, level, applyToAll);
            }
        }

        public virtual void ApplyAutoWindowLevel()
        {
            if (_3dControl != null)
                _3dControl.WindowLevelManager.ApplyAutoWindowLevel();
        }

        public override void FlipImageHorizontal()
        {
        }

        public override void FlipImageVertical()
        {
        }

        public override void RotateImageClockwise()
        {
        }

        public override void RotateImageCounterClockwise()
        {
        }

        /// <summary>
        /// Always reports MPR, whatever the control is showing.
        /// </summary>
        public override SeriesViewMode ViewMode
        {
            get
            {
                return SeriesViewMode.MPR;
            }
        }
        
        /// <summary>
        /// Only SeriesLayoutCommand is handled; every other command is ignored.
        /// </summary>
        public override void PerformOperation(ref ImageBoxCommand command)
        {
            switch (command.Command)
            {
                case SeriesLayoutCommand:
                    ChooseItemLayout();
                    break;
            }
        }
        
        private void ChooseItemLayout()
        {
            var control = _3dControl;
        }

        public override void ProcessMouseWheel(int delta)
        {
        }


        /// <summary>
        /// Removes the static event handler and the document subscriptions, then signals
        /// cancellation so a running retrieval stops at its next check. Preferences are saved, and
        /// the control is cleared before the graphics provider it was created with is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DicomImageView.HideAllAnnotationsChanged -= new DicomImageView.BoolValueChanged(DicomImageView_HideAllAnnotationsChanged);

                UnsubscribeEvents();
                _cancelEvent.Set();
                if (_3dControl != null)
                {
                    Preferences.DXFrameworkPrefs = _3dControl.Prefs;
                    Clear3DControl();
                }
                if (_graphicsProvider != null)
                {
                    _graphicsProvider.Dispose();
                    _graphicsProvider = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Detaches the handlers, removes the control from Controls and disposes it. Failures are
        /// logged and not rethrown, so _3dControl keeps its reference if an exception occurs before
        /// the last step.
        /// </summary>
        private void Clear3DControl()
        {
            try
            {
                if (_3dControl == null)
                    return;
                _3dControl.ImageCaptured -= _3dControl_ImageCaptured;
                _3dControl.AuditCreated -= _3dControl_AuditCreated;
                Controls.Remove(_3dControl as Control);
                (_3dControl as Control).Dispose();
                _3dControl = null;
            }
            catch (Exception ex)
            {
                var str = "Fail to clear 3D control";
                Logging.Default.Error(str, ex);
            }
        }

        protected void UnsubscribeEvents()
        {
            //The display sets might not all be set, 
            //in which case there is no reason to unsubscribe events.
            if (_docsToLoad != null && _docsToLoad.Count > 0)
            {
                foreach (var view in _docsToLoad)
                {
                    UnSubscribeFromDocumentEvents(view);
                }
            }
        }

        /// <summary>
        /// After the base resize, recomputes the 3D area and moves the message panel to match.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Update3dControlBounds();
            ResizeDisplaySetMessagePanel(_3dCtrlBounds);
        }

        /// <summary>
        /// Intersects the client area with each screen rectangle of the main form, converted to
        /// client coordinates, and keeps the largest overlap by area; on a tie the first one wins.
        /// For example, a box showing 300x400 pixels on one screen and 500x400 on another gets the
        /// 500x400 part. The result is only applied to a control whose Dock is None.
        /// </summary>
        protected void Update3dControlBounds()
        {
            var screenRects = Pacs.PacsViewer.App.Instance.MainForm.ScreenRects;
            var intersections = new List<Rectangle>();
            foreach (var rect in screenRects)
            {
                var intersection = Rectangle.Intersect(ClientRectangle, RectangleToClient(rect));

                if (intersection.Width > 0 && intersection.Height > 0)
                    intersections.Add(intersection);
            }

            var largest = new Rectangle();
            foreach (var rect in intersections)
            {
                if (rect.Width * rect.Height > largest.Width * largest.Height)
                    largest = rect;
            }

            _3dCtrlBounds = largest;

            if (_3dControl != null && ((_3dControl as Control).Dock == DockStyle.None))
                (_3dControl as Control).Bounds = _3dCtrlBounds;
        }

        /// <summary>
        /// Throws after showing an error dialog as soon as any image's DICOM file is still locked.
        /// This aborts LoadImages before any background retrieval starts.
        /// </summary>
        private void CheckDoneStreaming(List<DisplaySetDocumentViewModel> docsToLoad)
        {
            var total = 0;
            foreach (var view in docsToLoad)
            {
                foreach (var image in view.GetImageList())
                {
                    total++;
                    //if we're still streaming, we can't use the image
                    if (image.ImageView.DicomImage.Model.DicomFile.IsLocked)
                    {
                        Pacs.PacsViewer.App.Instance.ShowError(DisplaySetDocument.Parent.Model.DocumentData.Datasource, Strings.UnableToLoadSeries, ((DicomDocument)view).GetContext(),
                            new Exception(Strings.ImageDocument0010), System.Windows.Forms.MessageBoxButtons.OK);
                        throw new Exception(Strings.ImageDocument0010);
                    }
                }
            }
        }

        /// <summary>
        /// Load all images for every series into the control.
        /// </summary>
        protected List<ImageLoader.DicomDataImageLoader> RetrieveImages(List<DisplaySetDocumentViewModel> docsToLoad, ManualResetEvent cancelEvent)
        {
            // Runs on a worker thread. It returns null whenever cancelEvent is signalled, which
            // OnImagesRetrieved treats as nothing to load; otherwise it returns one loader per
            // display set in order.
            var result = new List<ImageLoader.DicomDataImageLoader>();

            var seriesCount = docsToLoad.Count;
            var seriesIndex = 1;

            var totalExpectedImages = 0;
            try
            {
                // The sum is checked, and on overflow the total becomes 0, which skips the wait
                // loop below entirely.
                docsToLoad.ForEach(d => totalExpectedImages = checked(totalExpectedImages + d.NumExpectedImages));
            }
            catch (OverflowException)
            {
                totalExpectedImages = 0;
            }

            // Wait for all images to have been added to the display set. This is a bit of a hack. Ideally, 
            // we should be triggering off of events in the DisplaySetViewModel to know when to start, but
            // that's a bit more complicated to setup. Maybe next time.
            for (int i = 0; totalExpectedImages > 0 && (i <= (totalExpectedImages * 1.5)); i++)
            {
                // Polls every 20 ms until each set holds at least its expected image count, for at
                // most total*1.5+1 rounds. For example, 100 expected images allow up to 151 polls,
                // about three seconds, after which loading continues with whatever images are
                // present.
                if (docsToLoad.All(d => d.NumExpectedImages <= d.ImageCount))
                    break;

                Thread.Sleep(20);

                // Allow user to cancel anytime.
                if (cancelEvent.WaitOne(0))
                    return null;
            }

            foreach (var displaySet in docsToLoad)
            {
                var list = new List<IImage>();

                // Allow user to cancel anytime.
                if (cancelEvent.WaitOne(0))
                    return null;
                var imageNames = new List<string>();
                ImageDocumentViewModel[] viewList = displaySet.GetImageList();
                var imageIndex = 1;
                if (viewList != null)
                {
                    // Get labels from first image
                    if (_labels == null && viewList.Length > 0)
                    {
                        // Labels are taken from the first image of the first set that has images,
                        // and only while _labels is null.
                        _labels = new List<LabelBase>();
                        _labels.AddRange(ConvertImageLabels(viewList[0]));
                    }

                    foreach (ImageDocumentViewModel view in viewList)
                    {
                        // Each image view adds one wrapper around its DICOM file together with the
                        // view's frame number.
                        list.Add(new ImageLoader.DicomFileWrapper(((ImageDicomFileDocument)view.ImageView.DicomImage.Model).DicomFile, view.ImageView.FrameNumber));
                        // Allow user to cancel anytime.
                        if (cancelEvent.WaitOne(0))
                            return null;
                        imageNames.Add(view.FileName);
                        imageIndex += 1;
                    }
                }

                // A loader is created even when the set returned no image list, in which case it
                // holds an empty array.
                var loader = new ImageLoader.DicomDataImageLoader(list.ToArray());

                result.Add(loader);

                seriesIndex += 1;

                // Series numbers are passed to the loader only when at least one was found.
                var seriesNumbers = GetUniqueSeriesNumbers(displaySet);
                if (seriesNumbers != null && seriesNumbers.Count > 0)
                {
                    loader.InitSeriesNumbers(seriesNumbers);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the study's series list from the data source and collects the distinct integer
        /// values of SeriesID. Non-numeric IDs are skipped, and a failed read is logged and gives
        /// an empty set, so the result is never null.
        /// </summary>
        private HashSet<int> GetUniqueSeriesNumbers(DisplaySetDocumentViewModel displaySet)
        {
            var seriesNumbers = new HashSet<int>();
            var thisStudyModel = displaySet.Parent;
            if (thisStudyModel != null)
            {
                var seriesList = new List<SeriesStudyInfo>();
                try
                {
                    seriesList = thisStudyModel.Model.DocumentData.Datasource.PatientData.ReadSeriesForStudy((string)((DicomDocument)thisStudyModel.Model).InstanceUID);
                }
                catch (Exception ex)
                {
                    Meltavex.Instrumentation.Logging.Default.Error("Cannot retrieve series info from the study", ex);
                }
                
                if (seriesList != null && seriesList.Count > 0)
                {
                    seriesList.ForEach(seriesInfo => {
                        int seriesNumber;
                        if (int.TryParse(seriesInfo.SeriesID, out seriesNumber))
                        {
                            seriesNumbers.Add(seriesNumber);
                        }
                    });
                }
            }
            
            return seriesNumbers;
        }

        /// <summary>
        /// EndInvoke rethrows any exception from RetrieveImages, which ends in the error panel. A
        /// null result, from cancellation, loads nothing. The cancel event is reset only when
        /// EndInvoke and Load3DControl both succeed.
        /// </summary>
        protected virtual void OnImagesRetrieved(IAsyncResult result)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new OnImagesRetrievedDelegate(OnImagesRetrieved), new object[] { result });
                return;
            }

            try
            {
                List<ImageLoader.DicomDataImageLoader> loaders = _retrieveImages.EndInvoke(result);
                if (loaders != null)
                    Load3DControl(loaders);
                _cancelEvent.Reset();
            }
            catch (Exception)
            {
                OpenDisplaySetMessagePanel(Strings.UnableToLoadSeries);
            }
        }

        /// <summary>
        /// Formats a progress message from the series and image counters, re-posting itself to the
        /// UI thread first when called from another thread.
        /// </summary>
        protected void UpdateRetrievalDisplay(int seriesIndex, int seriesCount, int imageIndex, int imageCount)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new UpdateRetrievalDisplayDelegate(UpdateRetrievalDisplay), new object[] {
                    seriesIndex, seriesCount, imageIndex, imageCount
                });
                return;
            }

            OpenDisplaySetMessagePanel(string.Format(Strings.R_ImageFusionBox0003, seriesIndex, seriesCount, imageIndex, imageCount), _3dCtrlBounds);
        }

        /// <summary>
        /// Keeps the control's annotation visibility in step with the global hide-all setting.
        /// </summary>
        protected virtual void DicomImageView_HideAllAnnotationsChanged(bool hideAllAnotations)
        {
            if (_3dControl != null)
                _3dControl.ShowAnnotations = !hideAllAnotations;
        }

        /// <summary>
        /// Returns the stored 3D annotations for the set's series and SOP instances. The list is
        /// empty when the set has no entry in _seriesUIDs or has no annotation manager.
        /// </summary>
        private IEnumerable<ThreeDAnnotations> GetSerialized3DAnnotations(DisplaySetDocumentViewModel view)
        {
            IList<ThreeDAnnotations> annotations = new List<ThreeDAnnotations>();
            IAnnotationManager manager = GetAnnotationManager(view);
            if (_seriesUIDs != null && _seriesUIDs.ContainsKey(view))
            {
                SeriesUIDs uids = _seriesUIDs[view];
                if (manager != null)
                {
                    foreach (ThreeDAnnotations serial in manager.Get3DAnnotations(uids.SeriesInstanceUID, uids.SopInstanceUIDs).Cast<ThreeDAnnotations>())
                    {
                        annotations.Add(serial);
                    }
                }
            }
            return annotations;
        }

        /// <summary>
        /// Always removes the existing 3D annotations first, then adds one ThreeDAnnotation holding
        /// the XML and tagged with the SOP class, series and instance UIDs. Nothing is added when
        /// the text is whitespace, there is no manager or there are no instances, so repeated saves
        /// replace rather than accumulate.
        /// </summary>
        private void SetSerialized3DAnnotations(DisplaySetDocumentViewModel view, string serializedAnnotations)
        {
            RemoveAllAnnotations(view);
            IAnnotationManager manager = GetAnnotationManager(view);
            if (_seriesUIDs != null && _seriesUIDs.ContainsKey(view))
            {
                SeriesUIDs uids = _seriesUIDs[view];
                if (manager != null && !String.IsNullOrWhiteSpace(serializedAnnotations) && uids.SopInstanceUIDs.Count > 0)
                {
                    var annotation = (ThreeDAnnotations)Pacs.ViewerDicomImaging.Annotation.CreateAnnotation(
                        Pacs.ViewerDicomImaging.AnnotationType.ThreeDAnnotation,
                    uids.SopClassUID,
                    uids.SeriesInstanceUID,
                    uids.SopInstanceUIDs);

                    annotation.XMLString = serializedAnnotations;
                    manager.AddAnnotation(annotation, uids.SopClassUID, uids.SopInstanceUIDs);
                }
            }
        }

        /// <summary>
        /// Removes every annotation that GetSerialized3DAnnotations returns, keyed by the set's
        /// instance UIDs. Does nothing when the set has no instances or no manager.
        /// </summary>
        private void RemoveAllAnnotations(DisplaySetDocumentViewModel view)
        {
            IAnnotationManager manager = GetAnnotationManager(view);
            if (_seriesUIDs != null && _seriesUIDs.ContainsKey(view))
            {
                SeriesUIDs uids = _seriesUIDs[view];
                if (manager != null && uids.SopInstanceUIDs.Count > 0)
                {
                    foreach (Pacs.ViewerDicomImaging.Annotation annotation in GetSerialized3DAnnotations(view))
                    {
                        manager.RemoveAnnotation(annotation, uids.SopInstanceUIDs);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the annotation manager from the display set's parent study and returns null when
        /// there is no parent.
        /// </summary>
        private IAnnotationManager GetAnnotationManager(DisplaySetDocumentViewModel dsdvm)
        {
            IAnnotationManager manager = null;
            if (dsdvm.Parent != null)
            {
                manager = dsdvm.Parent.AnnotationManager;
            }
            return manager;
        }
    }
}
