/*
 * Shows one DICOM image document inside a tiled image box and handles the mouse work on top of it:
 * hovering and dragging annotations, an annotation context menu, the key-image, critical-finding
 * and teaching-file icons, and a magnifier. Assigning Document wires the control to an
 * ImageDocumentViewModel's events and image view. GetRenderParams then packs that view and the
 * current preferences for the renderer on each paint. Mouse moves pass first through
 * TryMouseMoveOnAnnotations, which keeps hit and drag state in fields between events, and reach
 * the base control only when no annotation claims them. Every live instance sits in a static list
 * so one cursor can be applied to all of them, and voice annotations are recorded or played
 * through an audio form tied to the current view.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Common.DicomImaging.Interfaces;
using Meltavex.Common.Multimedia;
using Meltavex.Instrumentation;
using Meltavex.Libraries.DicomControls;
using Meltavex.Libraries.Viewer.Extensions.Audio;
using Meltavex.Libraries.WindowsControls;
using Microsoft.Practices.Unity;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Applications.PacsViewer.Interfaces;
using Annotation = Meltavex.Pacs.ViewerDicomImaging.Annotation;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// Implements IHangingProtocolControl on top of DicomImageControl. Its hanging-protocol members
    /// report visibility from whether a document is assigned, and they do nothing when activation
    /// changes.
    /// </summary>
    public class ImageControl : DicomImageControl, IHangingProtocolControl
    {
        /// <summary>
        /// Holds every instance constructed outside the designer, shared across the process. It is
        /// always locked before use because the constructor, Dispose and the CurrentCursor setter
        /// all touch it. Entries are removed only in Dispose.
        /// </summary>
        protected static System.Collections.ArrayList instances = new ArrayList();
        /// <summary>
        /// The document shown, or null when the control is empty. Only the Document setter changes
        /// it, and the setter locks on the old document while unhooking it.
        /// </summary>
        protected ImageDocumentViewModel _imageDoc;
        /// <summary>
        /// Assigned by the owner. It is copied to the document's LastControlID when a document is
        /// attached, and stays -1 until then.
        /// </summary>
        private int _id = -1;
        /// <summary>
        /// The open voice-annotation form, if any. It is cancelled when the image view changes or
        /// the control is disposed, and cleared when the form closes.
        /// </summary>
        private VoiceAnnotationForm _audioForm;

        /// <summary>
        /// Shown in magnify mode in place of the pointer. SetCursor also uses it as a marker: while
        /// it is still set, the tool cursor is restored once magnify mode ends.
        /// </summary>
        private static Cursor _emptyCursor = Resources.Bitmaps.GetCursor("emptyCursor.cur");
        /// <summary>
        /// Static, so every instance shares it. It is the index in _annotationCursors of the cursor
        /// last applied for an annotation hover. TryMouseMoveOnAnnotations compares the current
        /// cursor against this entry to decide whether to restore the normal cursor.
        /// </summary>
        private static int _annotationCursorIdx = 0;
        /// <summary>
        /// Indexed by the hit handle's Cursor value cast to int, so the array order must match that
        /// enum. Index 3 is applied to locked annotations whatever handle was hit.
        /// </summary>
        private static Cursor[] _annotationCursors =
    new Cursor[]{Resources.Bitmaps.GetCursor("MoveAnnotation.cur"),
                 Resources.Bitmaps.GetCursor("MoveText.cur"),
                 Resources.Bitmaps.GetCursor("MovePoint.cur"),
                 Resources.Bitmaps.GetCursor("MoveRestricted.cur")};

        /// <summary>
        /// Drawn by the renderer at the replayed mouse position of a voice annotation. Its Draw and
        /// location fields are set from the audio form's position events and cleared when the form
        /// closes.
        /// </summary>
        private AnimatedCursor _animatedCursor =
            new AnimatedCursor(Resources.Bitmaps.GetIcon("voice.ico"));

        protected float _magnification = 0.85f;
        /// <summary>
        /// Toggled through MagnifyMode, which repaints on change. It is passed to the renderer and
        /// read by SetCursor, OnMouseMove and OnMouseLeave.
        /// </summary>
        protected bool _magnifyMode = false;

        /// <summary>
        /// Actions for a single click. Values are fixed explicitly, and no member has the value 4.
        /// </summary>
        public enum ImageClickMode
        {
            NONE = 0,
            ANNOTATE_TEXT = 1,
            ANNOTATE_POINT = 2,
            ANNOTATE_ROI_POINT = 3,
            SELECT_ACTIVE_IMAGE = 5,
            TOGGLE_ACTIVE_IMAGE_SELECTION = 6,
            SELECT_FROM_LAST_SELECTED_IMAGE = 7,
            CONTEXT_MENU = 8,
            POINT_CROSS_LOCALIZE = 9,
            PATIENT_COORDINATES = 10,
            NEXT_PAGE = 11,
            PREVIOUS_PAGE = 12,
            ANNOTATE_SPINE = 13,
            ADD_TO_KEY_IMAGES = 14,
            ADD_INITIAL_IMPRESSION = 15,
            ANNOTATE_MEASURE_POINT = 16,
            MAMMO_NEXT_STEP = 17,
            MAMMO_PREVIOUS_STEP = 18
        }

        /// <summary>
        /// Specifies the behavior of the left mouse button while dragging.
        /// </summary>
        public enum ImageDragMode
        {
            /// <summary>
            /// No drag behavior.
            /// </summary>
            NONE = 0,

            /// <summary>
            /// Adjust window/level by dragging the mouse.
            /// </summary>
            WINDOW_LEVEL = 1,

            /// <summary>
            /// Adjust zoom level by dragging the mouse.
            /// </summary>
            ZOOM = 2,

            /// <summary>
            /// Pan the image by dragging the mouse.
            /// </summary>
            PAN = 3,

            /// <summary>
            /// Scroll images quickly using the mouse.
            /// </summary>
            RAPID_SCROLL = 4,

            /// <summary>
            /// Drags images to hitting protocol cells.
            /// </summary>
            DRAG_DROP_IMAGES = 5,

            // Single click annotation modes are above this.
            ANNOTATE_PEN = 7,
            ANNOTATE_ARROW = 8,
            ANNOTATE_MEASURE = 9,
            ANNOTATE_CIRCLE = 10,
            ANNOTATE_RECT = 11,
            ANNOTATE_ELLIPSE = 12,
            ANNOTATE_POLYGON = 13,

            // ROI tools
            ANNOTATE_ROIPOLYGON = 14,
            ANNOTATE_ROICIRCLE = 15,
            ANNOTATE_ROIELLIPSE = 16,
            ANNOTATE_ROIRECT = 17,
            ANNOTATE_CALCIUMSCORE = 18,
            ANNOTATE_COBBANGLE = 19,
            ANNOTATE_MEASUREANGLE = 20,
            ANNOTATE_SPINE = 21,
            ANNOTATE_MEASUREPATH = 22,
            ANNOTATE_MEASUREAREA = 23,
            ANNOTATE_MEASUREGRAPH = 24,
            ANNOTATE_MEASUREVOLUME = 25,  // ROI Ellipse that can span multiple slices so it looks like a volume measurement tool
            ANNOTATE_EJECTIONFRACTION = 26, // Cardiac ejection fraction
        };

        /// <summary>
        /// Outside the designer, the constructor subscribes to image-view changes, joins the shared
        /// instance list and takes the selected tool's cursor. These steps reach into the running
        /// application, so they are skipped at design time. The mouse down and up handlers for the
        /// image icons are attached in both cases. A null renderer is logged rather than thrown, so
        /// the control still exists but draws nothing.
        /// </summary>
        public ImageControl(IGraphicsRenderer renderer = null)
            : base(renderer)
        {
            if (!DesignMode)
            {
                ImageViewChanged += OnImageViewChanged;

                lock (instances)
                {
                    instances.Add(this);
                }

                Cursor = Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.SelectedToolCursor;
            }

            MouseDown += OnMouseDownClicked;
            MouseUp += OnMouseUpClicked;

            if (_renderer == null)
            {
                Logging.Default.Warning("No renderer was created for an image control.  Image will not be drawn.", ErrorSeverity.Medium);
            }

            // A renderer that cannot use a double buffer gets the control's optimized double
            // buffering turned off, so painting goes straight to the window.
            if (_renderer != null && !_renderer.CanUseDoubleBuffer)
            {
                SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
            }
        }
        
        /// <summary>
        /// Setting the same value does nothing. A change invalidates the control so the magnifier
        /// appears or vanishes on the next paint.
        /// </summary>
        public bool MagnifyMode
        {
            get { return _magnifyMode; }
            set
            {
                if (_magnifyMode != value)
                {
                    _magnifyMode = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// This control holds no nested hanging-protocol controls.
        /// </summary>
        public bool HPHasChildren
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// True exactly when a document is assigned, so an empty cell counts as not visible.
        /// </summary>
        public bool HPVisible
        {
            get
            {
                return (_imageDoc != null);
            }
        }
        public Control Control
        {
            get
            {
                return this;
            }
        }
        /// <summary>
        /// Stored without checks. The Document setter stamps it onto each newly attached document
        /// as LastControlID.
        /// </summary>
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// The getter returns the view model typed as DicomDocument. The setter accepts only an
        /// ImageDocumentViewModel; anything else fails the cast, gets an exception report and is
        /// rethrown. Assigning the document that is already shown does nothing.
        /// </summary>
        public DicomDocument Document
        {
            get { return _imageDoc; }

            set
            {
                try
                {
                    // Null empties the control. The old document is unhooked, hidden and stripped
                    // of its cross-reference lines, the view is cleared, and DocumentChanged fires
                    // with the old document, which is itself null if the control was already
                    // empty.
                    if (value == null)
                    {
                        var lastDoc = _imageDoc;

                        if (_imageDoc != null)
                        {
                            // Deregister event handlers from DocumentViewModel
                            lock (_imageDoc)
                            {
                                // Rechecked after taking the lock, so no handlers are removed
                                // through a null field if it was cleared meanwhile.
                                if (_imageDoc != null)
                                {
                                    _imageDoc.DocumentChanged -= OnDocumentChanged;
                                    _imageDoc.PropertyChanged -= OnDocumentPropertyChanged;
                                    _imageDoc.Visible = false;
                                    _imageDoc.References = null;
                                    _imageDoc = null;
                                }
                            }
                        }

                        ImageView = null;

                        FireDocumentChangedEvent(lastDoc);
                        return;
                    }

                    // Switching documents releases the previous one first. Its LastControlID is
                    // set to -1 so it no longer points at this control. The new one is then marked
                    // visible and viewed and takes this control's ID.
                    if (_imageDoc != value)
                    {
                        var lastDoc = _imageDoc;

                        // Deregister event handlers from DocumentViewModel
                        if (_imageDoc != null)
                        {
                            lock (_imageDoc)
                            {
                                _imageDoc.DocumentChanged -= OnDocumentChanged;
                                _imageDoc.PropertyChanged -= OnDocumentPropertyChanged;
                                _imageDoc.LastControlID = -1;
                                _imageDoc.Visible = false;
                                _imageDoc.References = null;
                                _imageDoc = null;
                            }
                        }

                        // Setting up new document for display
                        _imageDoc = (ImageDocumentViewModel)value;
                        _imageDoc.LastControlID = ID;
                        _imageDoc.Visible = true;
                        _imageDoc.HasBeenViewed = true;

                        // Register event handlers for events from DocumentViewModel
                        _imageDoc.DocumentChanged += OnDocumentChanged;
                        // Both handlers are in place before the view is attached, so any state or
                        // selection change the document raises from here on reaches this control.
                        _imageDoc.PropertyChanged += OnDocumentPropertyChanged;

                        // An image with no zoom of its own yet takes the image box's default.
                        if (_defaultZoomType != Meltavex.Dicom.ZoomType.NotDefined && _imageDoc.ImageView != null && _imageDoc.ImageView.ZoomType == Meltavex.Dicom.ZoomType.NotDefined)
                            _imageDoc.ImageView.SetZoom(_defaultZoomType, _defaultZoomLevel, _imageDoc.ImageView.ZoomCenter);

                        // Associate ImageView with control.
                        SetImageView(_imageDoc.ImageView);

                        // Fired before the repaint and with the previous document (null on the
                        // first assignment), so listeners can release it while this control
                        // already holds the new one.
                        FireDocumentChangedEvent(lastDoc);

                        // Repaint
                        Refresh();
                    }
                }
                catch (Exception ex)
                {
                    // Reports with whatever document is assigned at the moment of failure, which
                    // may already be the new one or null. It then rethrows so the caller still
                    // sees the error.
                    ex.CreateMeltavexExceptionReport(_imageDoc);

                    throw;
                }
            }
        }

        /// <summary>
        /// Raised by both setter paths, always with the previously shown document.
        /// </summary>
        public event DocumentChangedHandler DocumentChanged;

        /// <summary>
        /// Raised when one of the image's action buttons (key image, critical finding, teaching
        /// file) is clicked; the arguments name the command.
        /// </summary>
        public event EventHandler<ActionButtonClickEventArgs> ActionButtonClicked;

        /// <summary>
        /// Standard raise pattern; with no subscriber the click is dropped.
        /// </summary>
        protected virtual void OnActionButtonClicked(ActionButtonClickEventArgs e)
        {
            if (ActionButtonClicked != null)
                ActionButtonClicked(this, e);
        }

        /// <summary>
        /// NotDefined means there is no default, and the Document setter then leaves the image's
        /// own zoom untouched.
        /// </summary>
        private Meltavex.Dicom.ZoomType _defaultZoomType = Meltavex.Dicom.ZoomType.NotDefined;
        /// <summary>
        /// Only used together with _defaultZoomType. It stays 1.0 until SetDefaultZoom supplies a
        /// level.
        /// </summary>
        private float _defaultZoomLevel = 1.0f;

        /// <summary>
        /// The zoom (the image box's, by name) an image takes when it is shown here with no zoom
        /// of its own yet.
        /// </summary>
        public void SetDefaultZoom(Meltavex.Pacs.HangingProtocol.ZoomType zoomType, float zoomLevel)
        {
            // Converts between the two ZoomType enums by member name. A hanging-protocol member
            // with no same-named member in the Dicom enum makes Enum.Parse throw
            // ArgumentException. The default only affects documents assigned afterwards.
            _defaultZoomType = (Meltavex.Dicom.ZoomType)Enum.Parse(typeof(Meltavex.Dicom.ZoomType), zoomType.ToString());
            _defaultZoomLevel = zoomLevel;
        }

        /// <summary>
        /// No action is taken when this control becomes or stops being the active hanging-protocol
        /// control.
        /// </summary>
        public void HPActivated(IHangingProtocolControl lastActiveControl)
        {

        }

        public void HPDeactivated(IHangingProtocolControl newActiveControl)
        {

        }

        /// <summary>
        /// Checks the record permission first, then opens a recording form that maps client points
        /// to image space through ConvertClientCoordsToImageCoords. The four subscriptions route
        /// the saved mouse track to CommandProcessor, move the animated cursor, close the form when
        /// it finishes and clear state when it closes. The patient and accession text comes from
        /// the study above SeriesControl's display set, so the control must sit in a TiledImageBox
        /// with a study loaded.
        /// </summary>
        public void RecordAnnotation()
        {
            Meltavex.Pacs.PacsViewer.App.Instance.Authorize(NovaPacsPermission.RecordImageAnnotation);

            var af = AudioForms.CreateForRecordingAnnotation(this, ConvertClientCoordsToImageCoords);

            af.Closed += OnAudioFormClosed;
            af.AudioFormFinished += OnAudioFormFinished;
            af.AudioMousePositionsSaved += OnAudioMousePositionsSaved;
            af.AudioMousePositionChanged += OnAudioMousePositionChanged;

            // Set context display
            DisplaySetDocumentViewModel sd = SeriesControl.DisplaySetDocument;
            string contextDisplay = string.Format(
                Strings.ImageControl_ContextDisplay,
                sd.Parent.Model.DocumentData.Patient.LastName,
                sd.Parent.Model.DocumentData.Patient.FirstName,
                sd.Parent.Model.DocumentData.Patient.ID,
                sd.Parent.Model.DocumentData.Patient.PatientGroup,
                sd.Parent.Model.DocumentData.AccessionNumber
                );

            af.ContextDisplay = contextDisplay;

            af.Record();

            // Kept so that OnImageViewChanged and Dispose can cancel the recording.
            _audioForm = af;
        }

        /// <summary>
        /// Uses the same wiring as RecordAnnotation except the positions-saved handler, since
        /// playback replays an existing track and has nothing to store. No permission check is made
        /// before playing.
        /// </summary>
        public void PlayAnnotation(string fileName, AudioAndMousePosition[] positions)
        {
            var af = AudioForms.CreateForPlayingAnnotation(this, fileName, positions);

            af.Closed += OnAudioFormClosed;
            af.AudioFormFinished += OnAudioFormFinished;
            af.AudioMousePositionChanged += OnAudioMousePositionChanged;

            // Set context display
            DisplaySetDocumentViewModel sd = SeriesControl.DisplaySetDocument;
            string contextDisplay = string.Format(
                Strings.ImageControl_ContextDisplay,
                sd.Parent.Model.DocumentData.Patient.LastName,
                sd.Parent.Model.DocumentData.Patient.FirstName,
                sd.Parent.Model.DocumentData.Patient.ID,
                sd.Parent.Model.DocumentData.Patient.PatientGroup,
                sd.Parent.Model.DocumentData.AccessionNumber
                );

            af.ContextDisplay = contextDisplay;

            af.Play();

            _audioForm = af;
        }

        /// <summary>
        /// Looks for a TiledImageBox as the parent, grandparent or great-grandparent, nearest
        /// first. It returns null when none of those three levels is one.
        /// </summary>
        internal TiledImageBox SeriesControl
        {
            get
            {
                if (Parent != null && Parent is TiledImageBox)
                    return Parent as TiledImageBox;
                if (Parent.Parent != null && Parent.Parent is TiledImageBox)
                    return Parent.Parent as TiledImageBox;
                if (Parent.Parent.Parent != null && Parent.Parent.Parent is TiledImageBox)
                    return Parent.Parent.Parent as TiledImageBox;
                return null;
            }
        }

        /// <summary>
        /// Write-only and static: it applies one cursor to every registered instance under the list
        /// lock, and null means the default arrow. A cursor set while hovering an annotation in one
        /// image therefore shows in all images.
        /// </summary>
        public static Cursor CurrentCursor
        {
            set
            {
                lock (instances)
                {
                    foreach (ImageControl ic in instances)
                    {
                        if (value == null)
                        {
                            ic.Cursor = Cursors.Default;
                        }
                        else
                        {
                            ic.Cursor = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the reference lines of the given images on this one. lastRefVisState records
        /// whether lines were visible before, so the control also repaints when lines disappear,
        /// not only when they appear. With no view, or a null or empty list, the references are
        /// cleared.
        /// </summary>
        public void CrossLocalize(List<ImageDicomFileDocumentViewModel> images)
        {
            if (_imageDoc != null)
            {
                bool lastRefVisState = _imageDoc.HasVisibleReferences;

                if (ImageView != null && images != null && images.Count > 0)
                {
                    // ok starts from the answer stored on the study-level document, two Parent
                    // steps up. It is passed to ReferenceImages as whether images from another
                    // frame of reference may be used.
                    bool ok = _imageDoc.Parent.Parent.FrameOfRefWarningAnswer;
                    // Only the first image's frame of reference is compared. The prompt appears at
                    // most once per study-level document, because FrameOfRefWarningShown is set
                    // before the dialog opens; later calls reuse the stored answer.
                    if ((_imageDoc.ImageView.DicomImage.FrameOfReferenceUID != images[0].FrameOfReferenceUID) &&
                         !_imageDoc.Parent.Parent.FrameOfRefWarningShown)
                    {
                        _imageDoc.Parent.Parent.FrameOfRefWarningShown = true;
                        var message = new DoNotShowAgainMessageBox { Text = Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider.Resolve<Meltavex.Pacs.ViewerDependencies.ILicenseManager>().Name, Message = Strings.R_ImageControl0001, Button1Text = Strings.R_ImageControl0002, Button2Text = Strings.R_ImageControl0003 };
                        message.AcceptButton = message.Button1;
                        message.CancelButton = message.Button2;
                        // OK on the dialog (Button1) counts as allowing the mismatch, and the
                        // answer is stored on the study document. The dialog's don't-show-again
                        // choice is written to the general preferences as the inverse of the
                        // prompt flag.
                        ok = _imageDoc.Parent.Parent.FrameOfRefWarningAnswer = DialogResult.OK == message.ShowDialog(SeriesControl.StudyForm);
                        Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.PromptToAllowDifferentFramesOfReference = !message.DontShowAgain;
                        // An accepted mismatch is written to the study's audit log when the study
                        // has a data source.
                        if(ok && (_imageDoc.Parent.Parent.Model.DocumentData.Datasource!=null))
                        {
                            var doc = _imageDoc.Parent.Parent;
                            doc.Model.DocumentData.Datasource.Logging.Audit(
                                Strings.R_ImageControl0004,
                                "",
                                doc.Model.DocumentData.Datasource.UserName,
                                doc.Model.GetContext()
                                );
                        }
                    }

                    _imageDoc.References = ImageView.DicomImage.ReferenceImages(images, ok);
                    // Recomputes which reference lines fall inside the visible area for the
                    // current image and client rectangles.
                    _imageDoc.UpdateVisibleReferences(ImageRectangle, ClientRectangle);
                }
                else
                {
                    _imageDoc.References = null;
                }

                if (_imageDoc.HasVisibleReferences || lastRefVisState)
                {
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Returns the data-source user name, preferring the active study of the enclosing study
        /// form and falling back to the image's own study. The resource string is returned when
        /// neither yields a data source. If a study form exists but its active study has no data
        /// source, the fallback is not tried.
        /// </summary>
        public string GetImageUserName()
        {
            string user = Strings.R_ImageControl0005;

            if (SeriesControl != null && SeriesControl.StudyForm != null)
            {
                StudyDocumentViewModel currentStudy = SeriesControl.StudyForm.ActiveStudy;
                if (currentStudy != null && currentStudy.Model.DocumentData.Datasource != null)
                    user = currentStudy.Model.DocumentData.Datasource.UserName;
            }
            else if (_imageDoc != null && _imageDoc.Parent != null && _imageDoc.Parent.Parent != null && _imageDoc.Parent.Parent.Model.DocumentData.Datasource != null)
                user = _imageDoc.Parent.Parent.Model.DocumentData.Datasource.UserName;

            return user;
        }

        /// <summary>
        /// Builds the per-paint input for the renderer. With no document, a default parameter
        /// object is returned that carries none of the view state set below.
        /// </summary>
        protected override RenderImageParameters GetRenderParams()
        {
            RenderImageParameters renderParams;
            // The interpolation limit is the size of a screen that wholly contains this control,
            // or 1600x1600 when none does, for example when the control straddles two monitors. If
            // several rectangles contain it, the last one in ScreenRects wins.
            Size s = new Size(1600, 1600);
            foreach (Rectangle r in Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ScreenRects)
            {
                // Bounds is relative to the parent, so it is converted to screen coordinates
                // through the parent before the containment test.
                Rectangle outRect = Parent != null ? Parent.RectangleToScreen(Bounds) : Bounds;
                if (r.Contains(outRect))
                {
                    s = r.Size;
                }
            }

            if (_imageDoc != null)
            {
                // Locks the same document object that the Document setter locks while detaching
                // it.
                lock (_imageDoc)
                {
                    renderParams = new RenderImageParameters(
                        Handle,
                        ClientRectangle,
                        _imageDoc.ImageView,
                        ImageRectangle,
                        _imageDoc.Draw);

                    renderParams.DataReady =            // Image Pixel Data is available after AsyncImageLoader returns
                        (_imageDoc != null &&
                         _imageDoc.State == DocumentState.Loaded);

                    // Reference lines on annotations are suppressed when the series is the
                    // key-images set.
                    renderParams.DrawAnnotationReferences = !_imageDoc.Parent.DocumentData.IsKeyImages;
                    renderParams.CursorPosition = PointToClient(Cursor.Position);
                    renderParams.ScreenSize = Screen.FromControl(this).Bounds.Size;
                    renderParams.RecommendedInterpolationLimit = s;
                    // Magnifier size in pixels comes from GetMagnifyWindowSize, and the zoom
                    // factor comes from the general preferences.
                    renderParams.MagnifyWindowSize = GetMagnifyWindowSize(ImageRectangle);
                    renderParams.Magnification = Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.Magnification;
                    renderParams.MagnifyMode = MagnifyMode;
                    // Overlays are hidden when hidden for this control alone or when the global
                    // hide-all switch on DicomImageView is on.
                    renderParams.HideOverlays = HideOverlays || DicomImageView.HideAllAnnotationsInAllViews;
                    renderParams.AnimatedCursor = _animatedCursor;
                    renderParams.IsCinePlaying = IsCinePlaying;
                    // The zoom map is drawn only when enabled and the view shows less than the
                    // whole image. For a 512x512 image with a 256x256 source rectangle the sizes
                    // differ and the map is drawn; with a full 512x512 source it is not.
                    renderParams.DrawZoomMap =
                        Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.ZoomMapEnabled &&
                        (ImageView.SourceRect.Width != ImageView.DicomImage.Width || ImageView.SourceRect.Height != ImageView.DicomImage.Height);
                }
            }
            else
            {
                renderParams = new RenderImageParameters();
            }

            return renderParams;
        }

        /// <summary>
        /// Sets the size-change flag before the base class handles the resize.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            _sizeChanged = true;

            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Undoes the constructor's registration: it stops listening for view changes, cancels any
        /// open audio form and removes this control from the shared list, so CurrentCursor no
        /// longer touches it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ImageViewChanged -= OnImageViewChanged;

            if (_audioForm != null)
            {
                _audioForm.Cancel();
                _audioForm = null;
            }

            lock (instances)
            {
                instances.Remove(this);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Chooses the cursor for all image controls in priority order: a non-default tool cursor,
        /// then the empty cursor in magnify mode, then this control's current cursor. If the
        /// current cursor is still the empty cursor after magnify mode ends, the tool cursor is
        /// restored, and at that point it is Cursors.Default because the first test failed.
        /// </summary>
        private void SetCursor()
        {
            // Check if the menu tool has a cursor set
            if (Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.SelectedToolCursor != Cursors.Default)
            {
                CurrentCursor = Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.SelectedToolCursor;
                return;
            }

            if (MagnifyMode)
            {
                CurrentCursor = _emptyCursor;
                return;
            }
            else
            {
                if (Cursor != _emptyCursor)
                    CurrentCursor = Cursor;
                else
                    CurrentCursor = Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.SelectedToolCursor;
            }
        }

        /// <summary>
        /// Magnifier size comes from the glass-size preference: fixed sizes of 175, 275 or 475
        /// pixels. Otherwise it is 12% of the image width divided by the magnification, clamped to
        /// 200..650. A 1000-pixel-wide image at 2x gives 60, raised to 200; 3000 at 1x gives 360;
        /// 8000 at 1x gives 960, capped at 650.
        /// </summary>
        protected float GetMagnifyWindowSize(Rectangle ImageRectangle)
        {
            switch (Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.magnifyGlassSize)
            {
                case GeneralPreferences.MagnifyGlassSize.Small:
                    return 175;
                case GeneralPreferences.MagnifyGlassSize.Medium:
                    return 275;
                case GeneralPreferences.MagnifyGlassSize.Large:
                    return 475;
                default:
                    float outsideRatio = 0.12f;
                    float targetSize = ImageRectangle.Width / Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.Magnification * outsideRatio;
                    if (targetSize > 650)
                        return 650;
                    else if (targetSize < 200)
                        return 200;
                    else
                        return targetSize;
            }

        }

        /// <summary>
        /// Same computation as the overload above, but it reads the control's own ImageRectangle
        /// instead of taking a parameter.
        /// </summary>
        protected float GetMagnifyWindowSize()
        {
            switch (Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.magnifyGlassSize)
            {
                case GeneralPreferences.MagnifyGlassSize.Small:
                    return 175;
                case GeneralPreferences.MagnifyGlassSize.Medium:
                    return 275;
                case GeneralPreferences.MagnifyGlassSize.Large:
                    return 475;
                default:
                    float outsideRatio = 0.12f;
                    float targetSize = ImageRectangle.Width / Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.Magnification * outsideRatio;
                    if (targetSize > 650)
                        return 650;
                    else if (targetSize < 200)
                        return 200;
                    else
                        return targetSize;
            }

        }

        /// <summary>
        /// Left empty so Windows Forms erases no background before the image is drawn, which avoids
        /// flicker between the erase and the paint.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Hover and drag handling comes first. When TryMouseMoveOnAnnotations claims the move,
        /// SetCursor and the base handler are skipped, so base tools such as pan or window/level do
        /// not act on the same drag.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Repaint if key image or critical finding icon status changed
            // or if magnify mode is on.
            if ((null != _imageDoc && _imageDoc.IsRedrawRequired(e.Location)) || MagnifyMode)
            {
                Invalidate();
            }

            if (TryMouseMoveOnAnnotations(e))
            {
                return;
            }

            SetCursor();

            // Update mouse position in control
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Repaints on leave when the magnifier is on, or after clearing the document's hover flags
        /// for the key-image and critical-finding icons. Those flags stay untouched only when the
        /// series is the key-images set, IsKeyImagesOriginal is true and magnify mode is off.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            bool bRedraw = false;

            if (MagnifyMode)
            {
                // clear magnify image and cursor when the mouse leaves.
                bRedraw = true;
            }

            // Clear key images image icon and critical finding icon when the mouse leaves.
            if (_imageDoc != null &&
                (!_imageDoc.Parent.DocumentData.IsKeyImages ||
                 !_imageDoc.IsKeyImagesOriginal ||
                 MagnifyMode))
            {
                _imageDoc.MouseIsOverKeyImagesIcon = false;
                _imageDoc.MouseIsOverCriticalFindingsIcon = false;
                // Redraw only key images and/or critical finding icons is displayed.
                bRedraw = true;
            }

            if (bRedraw)
                Invalidate();

            base.OnMouseLeave(e);
        }

        #region Private Event Handlers

        /// <summary>
        /// For a context-menu click, a synthetic no-button move at the click point refreshes the
        /// hit test, so _hitAnnotation reflects what lies under the click rather than the last
        /// hover. An unlocked annotation there gets its own menu and base handling is skipped. A
        /// locked annotation, or none, falls through to the base.
        /// </summary>
        protected override void OnMouseClicked(ClickEventArgs e)
        {
            if (e.Mode == ClickMode.CONTEXT_MENU)
            {
                TryMouseMoveOnAnnotations(new MouseEventArgs(MouseButtons.None, 0, e.Point.X, e.Point.Y, 0));
                if (_hitAnnotation != null && !_annotationLocked)
                {
                    ShowAnnotationContextMenu(e.Point);
                    return;
                }
            }
            base.OnMouseClicked(e);
        }

        /// <summary>
        /// Passes the previous document, which is null when the control was empty.
        /// </summary>
        private void FireDocumentChangedEvent(DicomDocument lastDoc)
        {
            if (DocumentChanged != null)
                DocumentChanged(this, lastDoc);
        }

        /// <summary>
        /// Claims every character as input for this control, so Windows Forms routes it to the
        /// control's key handling instead of using it as a dialog mnemonic.
        /// </summary>
        protected override bool IsInputChar(char charCode)
        {
            return true;
        }

        private void OnDocumentChanged(DicomDocument sender)
        {
            Redraw();
        }

        /// <summary>
        /// Only State and IsSelected are handled, and other property names are ignored. A state
        /// change redraws, which is when loaded pixel data first sets DataReady in GetRenderParams.
        /// A selection change invalidates and repaints at once.
        /// </summary>
        private void OnDocumentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            DicomDocument doc = sender as DicomDocument;

            switch (e.PropertyName)
            {
                case "State":
                    {
                        OnDocumentStatusChanged(doc, doc.State);
                    }
                    break;
                case "IsSelected":
                    {
                        Invalidate();
                        Refresh();
                    }
                    break;
            }
        }

        private void OnDocumentStatusChanged(DicomDocument sender, DocumentState status)
        {
            Redraw();
        }

        /// <summary>
        /// Any recording or playback is cancelled when the view changes, because its mouse
        /// positions are converted through ImageView and would otherwise be mapped onto the new
        /// view.
        /// </summary>
        private void OnImageViewChanged(object sender, System.EventArgs e)
        {
            if (_audioForm != null)
            {
                _audioForm.Cancel();
                _audioForm = null;
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Hands the recorded file and mouse track to CommandProcessor together with this control.
        /// </summary>
        private void OnAudioMousePositionsSaved(string fileName, AudioAndMousePosition[] positions)
        {
            CommandProcessor.AnnotationVoice(this, fileName, positions);
        }

        /// <summary>
        /// Stops drawing the animated cursor and invalidates only its last rectangle, which erases
        /// it.
        /// </summary>
        private void OnAudioFormClosed(object sender, System.EventArgs args)
        {
            _audioForm = null;
            _animatedCursor.Draw = false;
            Invalidate(new Rectangle(_animatedCursor.CurrentLocation, _animatedCursor.Size));
        }

        /// <summary>
        /// A finished session that was not cancelled closes the form, which then raises Closed and
        /// clears the state in OnAudioFormClosed.
        /// </summary>
        private void OnAudioFormFinished(object sender, AudioFormFinishedEventArgs args)
        {
            // If canceled, ignore.
            if (args.Canceled)
                return;

            // Close window.
            if (_audioForm != null)
                _audioForm.Close();
        }

        /// <summary>
        /// Converts an image-space position from the audio form to client pixels, truncated to int.
        /// Both the old and the new cursor rectangles are invalidated, so the previous icon is
        /// erased and the new one drawn. Without a view the position is ignored.
        /// </summary>
        private void OnAudioMousePositionChanged(PointF pt)
        {
            if (ImageView != null)
            {
                var clientPt = ImageView.ConvertPointToClientSpace(pt);
                var newLoc = new Point((int)clientPt.X, (int)clientPt.Y);
                _animatedCursor.LastLocation = _animatedCursor.CurrentLocation;
                _animatedCursor.CurrentLocation = newLoc;
                _animatedCursor.Draw = true;
                Invalidate(new Rectangle(_animatedCursor.LastLocation, _animatedCursor.Size));
                Invalidate(new Rectangle(_animatedCursor.CurrentLocation, _animatedCursor.Size));
            }
        }

        /// <summary>
        /// Set by a left press on one of the three icons and cleared when a command fires, so a
        /// command needs both the press and the release over an icon.
        /// </summary>
        private bool _imageIconMouseDownClicked = false;

        /// <summary>
        /// Records whether the left button went down on the key-image, critical-finding or
        /// teaching-file icon. The flag is reset on every press, so a press elsewhere cancels an
        /// earlier one.
        /// </summary>
        void OnMouseDownClicked(object sender, MouseEventArgs e)
        {
            if (Document != null)
            {
                _imageIconMouseDownClicked = false;
                if (_imageDoc.IsMouseOverElement(e.Location, ((ImageDocumentViewModel)Document).KeyImagesIconBounds, ImageIconType.keyImages)
                    && e.Button == MouseButtons.Left)
                    _imageIconMouseDownClicked = true;
                if (_imageDoc.IsMouseOverElement(e.Location, ((ImageDocumentViewModel)Document).CriticalFindingIconBounds, ImageIconType.criticalFinding)
                    && e.Button == MouseButtons.Left)
                    _imageIconMouseDownClicked = true;
                if (_imageDoc.IsMouseOverElement(e.Location, ((ImageDocumentViewModel)Document).TeachingFileIconBounds, ImageIconType.TeachingFile) && 
                    MouseButtons.Left == e.Button)
                    _imageIconMouseDownClicked = true;
            }
        }

        /// <summary>
        /// Fires at most one command, checking key image, then critical finding, then teaching
        /// file. The first of the first two icons found under the release point ends the chain even
        /// when the flag is not set. The flag does not record which icon was pressed, so a press on
        /// one icon and a release on another fires the second one's command.
        /// </summary>
        void OnMouseUpClicked(object sender, MouseEventArgs e)
        {
            if (Document != null)
            {
                if (_imageDoc.IsMouseOverElement(e.Location, ((ImageDocumentViewModel)Document).KeyImagesIconBounds, ImageIconType.keyImages)
                    && e.Button == MouseButtons.Left)
                {
                    if (_imageIconMouseDownClicked)
                    {
                        OnActionButtonClicked(new ActionButtonClickEventArgs(Document, "StudyForm_AddToKeyImages"));
                        _imageIconMouseDownClicked = false;
                    }

                }
                else if (_imageDoc.IsMouseOverElement(e.Location, ((ImageDocumentViewModel)Document).CriticalFindingIconBounds, ImageIconType.criticalFinding)
                    && e.Button == MouseButtons.Left)
                {
                    if (_imageIconMouseDownClicked)
                    {
                        OnActionButtonClicked(new ActionButtonClickEventArgs(Document, "StudyForm_AddCriticalFindings"));
                        _imageIconMouseDownClicked = false;
                    }
                }
                else if (_imageDoc.IsMouseOverElement(e.Location, ((ImageDocumentViewModel)Document).TeachingFileIconBounds, ImageIconType.TeachingFile) && 
                    MouseButtons.Left == e.Button && 
                    _imageIconMouseDownClicked)
                {
                    OnActionButtonClicked(new ActionButtonClickEventArgs(Document, "StudyForm_AddToTeachingFile"));
                    _imageIconMouseDownClicked = false;
                }
            }
        }

        /// <summary>
        /// Maps a client point to image space through the current view; with no view the same
        /// coordinates come back. It is passed to the recording form so the saved track is in image
        /// coordinates.
        /// </summary>
        private PointF ConvertClientCoordsToImageCoords(Point clientPt)
        {
            if (ImageView != null)
                return ImageView.ConvertPointToImageSpace(clientPt);

            return new PointF(clientPt.X, clientPt.Y);
        }

        /// <summary>
        /// The annotation under the pointer from the last hit test. It is shared with
        /// OnMouseClicked and ShowAnnotationContextMenu, and the menu clears it when it opens.
        /// </summary>
        private Annotation _hitAnnotation = null;
        /// <summary>
        /// The handle that a drag moves, set through HitTest's out parameter. On a TabarFilter hit
        /// it is set while _hitAnnotation stays null.
        /// </summary>
        private IDraggable _hitDraggable = null;
        /// <summary>
        /// Client position of the previous mouse event, written in TryMouseMoveOnAnnotations'
        /// finally block so each drag step moves by the distance since the last event.
        /// </summary>
        private int _annotationX = 0;
        private int _annotationY = 0;
        /// <summary>
        /// True once a left-button move has dragged a handle. The next move without the left button
        /// ends the drag and re-registers and audits the change.
        /// </summary>
        private bool _draggingAnnotation = false;
        /// <summary>
        /// Set when an annotation is hovered. A locked annotation can be neither dragged nor given
        /// the annotation menu.
        /// </summary>
        private bool _annotationLocked = false;

        /// <summary>
        /// An annotation is locked when it is saved on a study whose status is Verified, or when it is
        /// not a Meltavex annotation.
        /// </summary>
        private bool IsAnnotationLocked(Annotation annotation)
        {
            // Either clause locks. A saved annotation stays editable on a study in any status
            // other than Verified, and an unsaved one is locked only by the second clause.
            return (IsAnnotationSaved(annotation) && _imageDoc.Parent.Parent.Model.DocumentData.StudyStatus == StudyStatus.Verified) ||
                (!annotation.IsMeltavexAnnotation);
        }

        /// <summary>
        /// Asks the image's annotation manager. The answer drives both locking and whether edits
        /// are re-registered and audited.
        /// </summary>
        private bool IsAnnotationSaved(Annotation annotation)
        {
            return ImageView.DicomImage.AnnotationManager.IsAnnotationSaved(annotation);
        }

        private void AuditAnnotationDelete(Annotation annotation)
        {
            AuditAnnotationChange(annotation, "{0} annotation (created by {1} on {2} deleted by {3}({4})", "Delete Annotation");
        }

        private void AuditAnnotationChange(Annotation annotation)
        {
            AuditAnnotationChange(annotation, "{0} annotation (created by {1} on {2} changed by {3}({4})", "Change Annotation");
        }

        /// <summary>
        /// Writes an audit entry with the annotation's type, author and creation time, then the
        /// current data-source user name and ID, in that argument order. The entry's user is the
        /// study's current user as first and last name when the study has a data source; otherwise
        /// it is the image document's data-source name or an empty string. Nothing is logged when
        /// the image document has no data source.
        /// </summary>
        private void AuditAnnotationChange(Annotation annotation, string messageFormat, string operation)
        {
            string currentUserName = _imageDoc.DocumentData.Datasource != null ? _imageDoc.DocumentData.Datasource.UserName : "";
            int currentUserID = _imageDoc.DocumentData.Datasource != null ? _imageDoc.DocumentData.Datasource.UserID : 0;
            string user = _imageDoc.Parent != null &&
                          _imageDoc.Parent.Parent != null &&
                          _imageDoc.Parent.Parent.Model != null &&
                          _imageDoc.Parent.Parent.Model.DocumentData != null &&
                          _imageDoc.Parent.Parent.Model.DocumentData.Datasource != null
                              ? _imageDoc.Parent.Parent.Model.DocumentData.CurrentUser.ToFirstNameLastNameString()
                              : currentUserName;
            string message = string.Format(
                messageFormat,
                annotation.AnnotationType,
                annotation.AnnotationUserName,
                annotation.CreationTime,
                currentUserName,
                currentUserID
                );
            if (_imageDoc.DocumentData.Datasource != null)

                _imageDoc.DocumentData.Datasource.Logging.Audit(
                    operation,
                    message,
                    user,
                    _imageDoc.GetContext()
                    );
        }

        /// <summary>
        /// Only acts on an annotation that is already saved. It is removed and re-added under the
        /// same instance UID, SOP class and frame with its store cleared, and then SaveAnnotation
        /// is set. Unsaved annotations are left as they are. A 30-frame image passes true for the
        /// multi-file flag and a single-frame image passes false.
        /// </summary>
        private void EnsureAnnotationIsSaved(Annotation annotation)
        {
            if (IsAnnotationSaved(annotation))
            {
                // Captured before the removal because the same UID and frame are used to add the
                // annotation back.
                Uid previousInstanceUidForAnnotations = ImageView.DicomImage.InstanceUidForAnnotations;
                int previousFrame = ImageView.OriginalFrameNumber;
                Meltavex.Common.DicomData.AbstractSyntax sop = ((NRSOPCommonModuleIOD)ImageView.DicomImage.Model.GetIOD<NRSOPCommonModuleIOD>()).SOPClassUID;
                bool isMultifile = ImageView.DicomImage.OriginalNumberOfFrames > 1;

                ImageView.DicomImage.AnnotationManager.RemoveAnnotation(
                    previousInstanceUidForAnnotations,
                    previousFrame,
                    annotation);
                annotation.AnnotationStore = null;
                ImageView.DicomImage.AnnotationManager.AddAnnotation(
                    annotation,
                    previousInstanceUidForAnnotations,
                    sop,
                    previousFrame,
                    isMultifile);
                annotation.SaveAnnotation = true;
            }
        }

        /// <summary>
        /// Returns true when an annotation or TabarFilter handle claims the move. With the left
        /// button held over an unlocked handle it drags. Otherwise it ends any drag in progress
        /// and, only when no button is pressed, hit-tests the TabarFilter and then the frame's
        /// annotations. Any other outcome clears the hit state and returns false. Without an image
        /// view or image it returns false and keeps the stored position.
        /// </summary>
        private bool TryMouseMoveOnAnnotations(MouseEventArgs e)
        {
            if (ImageView != null && ImageView.DicomImage != null)
            {
                try
                {
                    Uid instanceUid = ImageView.DicomImage.InstanceUidForAnnotations;
                    int frame = ImageView.OriginalFrameNumber;

                    if ((e.Button == MouseButtons.Left) && _hitDraggable != null && !_annotationLocked)
                    {
                        _draggingAnnotation = true;
                        // Both the previous and current client points are converted to image
                        // space, so the handle moves in image pixels: at zoom 2, a 10-pixel mouse
                        // move gives a 5-pixel edit.
                        PointF last = ImageView.ConvertPointToImageSpace(new PointF(_annotationX, _annotationY));
                        PointF cur = ImageView.ConvertPointToImageSpace(new PointF(e.X, e.Y));
                        _hitDraggable.DragEdit(cur.X - last.X, cur.Y - last.Y);
                        Invalidate();
                        return true;
                    }

                    // Reached on the first move without the left button after a drag, so a release
                    // is only acted on when the pointer next moves.
                    if (_hitDraggable != null && _draggingAnnotation)
                        _hitDraggable.DragEnd();

                    // A dragged annotation is re-registered if saved, its change is audited, and
                    // its drag is closed. A TabarFilter handle has no annotation and skips this
                    // step.
                    if (null != _hitAnnotation && _draggingAnnotation)
                    {
                        EnsureAnnotationIsSaved(_hitAnnotation);

                        if (IsAnnotationSaved(_hitAnnotation))
                        {
                            AuditAnnotationChange(_hitAnnotation);
                        }

                        _hitAnnotation.DragEnd();
                        Invalidate();
                    }
                    _draggingAnnotation = false;

                    if (e.Button == MouseButtons.None)
                    {
                        // Hit-testing needs a non-empty source rectangle.
                        if (ImageView.SourceRect.Height > 0 && ImageView.SourceRect.Width > 0)
                        {
                            var imageToClientXform = ImageView.ImageToClientTransformer.Clone();
                            var hitPoint = ImageView.ConvertPointToImageSpace(e.Location);
                            // The tolerance of 10 screen pixels is expressed in image pixels: at
                            // zoom 2 it is 0.5 * 10 = 5 image pixels.
                            float pixelsPerScreenPixel = 1.0f / ImageView.ZoomLevel;

                            // Test if we hit the TabarFilter first.
                            if (ImageView.TabarFilter != null &&
                                ImageView.TabarFilter.HitTest(
                                    hitPoint.X,
                                    hitPoint.Y,
                                    pixelsPerScreenPixel * 10,
                                    imageToClientXform,
                                    out _hitDraggable))
                            {
                                // TabarFilter hits take precedence over annotations and leave no
                                // annotation selected, so the context menu and locking do not
                                // apply to them.
                                _hitAnnotation = null;
                                _annotationCursorIdx = (int)_hitDraggable.Cursor;
                                CurrentCursor = _annotationCursors[_annotationCursorIdx];

                                return true;
                            }

                            else if (ImageView.DicomImage.AnnotationManager != null &&
                                ImageView.DicomImage.AnnotationManager.GetActiveAnnotation(instanceUid, frame) == null)
                            {
                                // Annotations are tested only when none is active for this
                                // instance and frame. The first hit in the manager's order wins.
                                foreach (Annotation annot in ImageView.DicomImage.AnnotationManager.GetAnnotations(ImageView.DicomImage, frame))
                                {
                                    if (annot.HitTest(hitPoint.X, hitPoint.Y, pixelsPerScreenPixel * 10, imageToClientXform, out _hitDraggable))
                                    {
                                        _hitAnnotation = annot;
                                        _annotationLocked = IsAnnotationLocked(annot);
                                        // Locked annotations show the restricted-move cursor
                                        // (index 3) whatever handle was hit.
                                        _annotationCursorIdx = _annotationLocked ? 3 : (int)_hitDraggable.Cursor;
                                        CurrentCursor = _annotationCursors[_annotationCursorIdx];

                                        return true;
                                    }
                                }
                            }
                        }
                    }

                    _hitAnnotation = null;
                    _hitDraggable = null;

                    // Restores the normal cursor only when the current cursor is the annotation
                    // cursor last set, so tool and magnify cursors are left alone. CurrentCursor
                    // is reset to the default first, and then SetCursor chooses.
                    if (Cursor == _annotationCursors[_annotationCursorIdx])
                    {
                        CurrentCursor = null;
                        SetCursor();
                    }

                    return false;
                }
                finally
                {
                    // Runs on every exit from the try block, including the early returns, so the
                    // next drag step measures from this event.
                    _annotationX = e.X;
                    _annotationY = e.Y;
                }
            }

            return false;
        }

        private void ShowAnnotationContextMenu(Point p)
        {
            // avoid race conditions in asynchronous code.
            Annotation annotation = _hitAnnotation;
            _hitAnnotation = null;
            _hitDraggable = null;
            // The UID and frame are taken now, so Delete removes the annotation from the frame
            // shown when the menu opened, even if the view moves on before the click.
            Uid instanceUid = ImageView.DicomImage.InstanceUidForAnnotations;
            int frame = ImageView.OriginalFrameNumber;

            var ctx = new DisposingContextMenuStrip();
            var menuItem = new ToolStripMenuItem(Strings.Annotation_Delete);
            ctx.Items.Add(menuItem);
            menuItem.Click += (a, b) =>
            {
        ImageView.DicomImage.AnnotationManager.RemoveAnnotation(instanceUid,
          frame, annotation);

                // The saved check runs after the removal, and only a positive answer writes the
                // delete audit entry.
                if (IsAnnotationSaved(annotation))
        {
          AuditAnnotationDelete(annotation);
        }
            };
            menuItem = new ToolStripMenuItem(Strings.Annotation_Color);
            menuItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            menuItem.TextAlign = ContentAlignment.MiddleRight;
            menuItem.ImageAlign = ContentAlignment.MiddleLeft;
            menuItem.TextImageRelation = TextImageRelation.ImageBeforeText;
            menuItem.Image = Resources.Bitmaps.GetBitmap("Color16.png");
            ctx.Items.Add(menuItem);
            // The dialog reports each colour change live. Every change is applied, re-registered,
            // audited if saved and repainted, and also becomes the tool manager's pen and brush
            // for later annotations.
            menuItem.Click += delegate
            {
                var dlg = new PreviewColorDialog();
                dlg.Color = Color.FromArgb(annotation.ColorARGB);
                dlg.UseCancelEvent = true;
                dlg.ColorChanged += delegate(object sender, ColorChangedEventArgs e)
                {
                    annotation.ColorARGB = e.CurrentColor.ToArgb();

                    EnsureAnnotationIsSaved(annotation);

                    if (IsAnnotationSaved(annotation))
                    {
                        AuditAnnotationChange(annotation);
                    }

                    Invalidate();

                    Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.AnnotationPen = new Pen(e.CurrentColor);
                    Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.AnnotationBrush = new SolidBrush(e.CurrentColor);
                };
                dlg.ShowDialog();
            };
            menuItem = new ToolStripMenuItem(Strings.Annotation_Font);
            menuItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            menuItem.TextAlign = ContentAlignment.MiddleRight;
            menuItem.ImageAlign = ContentAlignment.MiddleLeft;
            menuItem.TextImageRelation = TextImageRelation.ImageBeforeText;
            menuItem.Image = Resources.Bitmaps.GetBitmap("Font16.png");
            ctx.Items.Add(menuItem);
            // Font changes follow the same path as colour: each one is applied live,
            // re-registered, audited if saved and repainted, and it becomes the tool manager's
            // annotation font.
            menuItem.Click += delegate
            {
                var dlg = new PreviewFontDialog();
                dlg.Font = annotation.Font;
                dlg.UseCancelEvent = true;
                dlg.ShowEffects = false;
                dlg.FontChanged += delegate(object sender, FontChangedEventArgs e)
                {
                    annotation.Font =
                                    e.Font;

                    EnsureAnnotationIsSaved(annotation);

                    if (IsAnnotationSaved(annotation))
                    {
                        AuditAnnotationChange(annotation);
                    }

                    Invalidate();

                    Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.AnnotationFont = e.Font;
                };
                dlg.ShowDialog();
            };
            // Undo and Redo appear together when either is possible, and the unavailable one is
            // shown disabled.
            if (annotation.CanUndo() || annotation.CanRedo())
            {
                menuItem = new ToolStripMenuItem(Strings.Annotation_Undo);
                menuItem.Enabled = annotation.CanUndo();
                ctx.Items.Add(menuItem);
                menuItem.Click += (a, b) => {
                    annotation.Undo();
                    Invalidate();
                };

                menuItem = new ToolStripMenuItem(Strings.Annotation_Redo);
                menuItem.Enabled = annotation.CanRedo();
                ctx.Items.Add(menuItem);
                menuItem.Click += (a, b) => {
                    annotation.Redo();
                    Invalidate();
                };
            }

            // Add the average/std dev display stats if this is a ROI annotation
            if (annotation is IAnnotationROI && !(annotation is AnnotationROIPoint))
            {
                ctx.Items.Add(new ToolStripSeparator());
                menuItem = new ToolStripMenuItem(Strings.Annotation_Average);
                menuItem.Checked = (annotation.DisplayStats & RoiStat.Average) != 0;      // Bitwise & intentional
                ctx.Items.Add(menuItem);
                menuItem.Click += delegate(object sender, EventArgs e)
                {
                    // XOR flips just this statistic: with Average and Max shown, toggling Max
                    // leaves only Average.
                    annotation.DisplayStats ^= RoiStat.Average;
                    UpdateAnnotationStatsAndRefreshDisplay(annotation);
                };

                menuItem = new ToolStripMenuItem(Strings.Annotation_StDev);
                menuItem.Checked = (annotation.DisplayStats & RoiStat.StDev) != 0;      // Bitwise & intentional
                ctx.Items.Add(menuItem);
                menuItem.Click += delegate(object sender, EventArgs e)
                {
                    annotation.DisplayStats ^= RoiStat.StDev;
                    UpdateAnnotationStatsAndRefreshDisplay(annotation);
                };

                menuItem = new ToolStripMenuItem(Strings.Annotation_Max);
                menuItem.Checked = (annotation.DisplayStats & RoiStat.Max) != 0;      // Bitwise & intentional
                ctx.Items.Add(menuItem);
                menuItem.Click += delegate(object sender, EventArgs e)
                {
                    annotation.DisplayStats ^= RoiStat.Max;
                    UpdateAnnotationStatsAndRefreshDisplay(annotation);
                };

                menuItem = new ToolStripMenuItem(Strings.Annotation_Median);
                menuItem.Checked = (annotation.DisplayStats & RoiStat.Median) != 0;      // Bitwise & intentional
                ctx.Items.Add(menuItem);
                menuItem.Click += delegate(object sender, EventArgs e)
                {
                    annotation.DisplayStats ^= RoiStat.Median;
                    UpdateAnnotationStatsAndRefreshDisplay(annotation);
                };

                menuItem = new ToolStripMenuItem(Strings.Annotation_Min);
                menuItem.Checked = (annotation.DisplayStats & RoiStat.Min) != 0;      // Bitwise & intentional
                ctx.Items.Add(menuItem);
                menuItem.Click += delegate(object sender, EventArgs e)
                {
                    annotation.DisplayStats ^= RoiStat.Min;
                    UpdateAnnotationStatsAndRefreshDisplay(annotation);
                };
            }

            // Annotation-specific commands follow a single separator added before the first one. A
            // null or empty list adds neither the separator nor any items.
            bool addedSeparator = false;
            var cmds = annotation.GetCommands();
            if (cmds != null)
            {
                foreach (var cmd in cmds)
                {
                    if (!addedSeparator)
                    {
                        addedSeparator = true;
                        ctx.Items.Add(new ToolStripSeparator());
                    }
                    var tsmi = new ToolStripMenuItem(cmd.Name);
                    tsmi.Checked = cmd.Active;
                    ctx.Items.Add(tsmi);
                    // Local copy so that each handler runs its own command.
                    var tempCmd = cmd;
                    tsmi.Click += (a, b) =>
                    {
                        tempCmd.Execute();

                        // Commands count as edits, so the annotation is re-registered and audited
                        // when saved.
                        EnsureAnnotationIsSaved(annotation);

                        if (IsAnnotationSaved(annotation))
                        {
                            AuditAnnotationChange(annotation);
                        }
                    };
                }
            }
            // Opens at the current screen cursor position.
            ctx.ShowMenu(Cursor.Position);
        }

        /// <summary>
        /// Also makes this annotation's statistic selection the static default on Annotation, then
        /// repaints synchronously.
        /// </summary>
        private void UpdateAnnotationStatsAndRefreshDisplay(Annotation annotation)
        {
            Annotation.DefaultDisplayStats = annotation.DisplayStats;
            Refresh();
        }

        /// <summary>
        /// Designer setup; it only sets the control's name.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            Name = "ImageControl";
            ResumeLayout(false);
        }

        #endregion
    }
}
