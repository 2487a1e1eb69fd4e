/*
 * Plays a display set as a cine loop in one image control, with a VCR panel along the bottom,
 * driven by a CineController. The controller raises FrameChanged, and OnFrameChanged puts the
 * current frame (or the current selected image) into the image control on the UI thread. When the
 * display set changes, the controller is stopped and cleared. When the set is loaded,
 * InitializeCine points the controller at it, sets playback mode and frame rate, and may
 * auto-start it. Mouse presses and window-level, zoom or pan drags pause a playing cine and resume
 * it afterwards through the shared _forcedPause flag. Drag results are copied to every image in
 * the set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Meltavex.Common;
using Meltavex.Libraries.DicomControls;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.Pacs.ViewerDependencies;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    internal sealed class CineImageBox : ImageBoxControl, IWindowLevel, INavigable, IMagnifiable
    {
        /// <summary>
        /// Steps through ObjectToCine and reports each step through FrameChanged. The VCR panel and
        /// this box both drive this same instance.
        /// </summary>
        CineController _cineController;
        VcrPanel _vcrControls;
        ImageControl _displayControl;
        /// <summary>
        /// True when more than one image was selected at InitializeCine. OnFrameChanged then
        /// indexes SelectedImageDocuments instead of the whole display set.
        /// </summary>
        bool _cineSelectedImages = false;
        /// <summary>
        /// Set only when a mouse press or drag paused a playing cine, so the matching release or
        /// drag end restarts it. A pause from PauseCine alone leaves it false, so playback stays
        /// paused.
        /// </summary>
        bool _forcedPause = false;
        Meltavex.Pacs.ViewerCore.ImageBoxDisplaySurface _displaySurface;

        public CineImageBox()
            : base()
        {
            // Looks up the display-surface plug-in factory registered under this fixed GUID and
            // creates one instance from it.
            _displaySurface = ((IPlugInFactory<Meltavex.Pacs.ViewerCore.ImageBoxDisplaySurface>)
                DisplaySurfaceFactoryService.GetPlugInFactory(new Guid("{52708E8A-2D0A-4297-8615-D1A9EA7D7341}"))).CreateInstance();

            BackColor = Color.Black;

            // create the one and only DicomImageControl within this series control
            _displayControl = RenderingProviders.CreateImageControl();
            // The image control takes the box's black background so no other color shows around
            // the image.
            _displayControl.BackColor = BackColor;
            // Dropping is enabled so the DragOver and DragDrop handlers below fire and can pass
            // display-set drops to the base box.
            _displayControl.AllowDrop = true;

            _displayControl.DragOver += OnDisplayControlDragOver;
            _displayControl.DragDrop += OnDisplayControlDragDrop;

            // Press and release pair up so a click on a playing cine pauses it only for the length
            // of the click.
            _displayControl.MouseDown += OnDisplayControlMouseDown;
            _displayControl.MouseUp += OnDisplayControlMouseUp;
            // Drag operations report their start, each step and their end. Start and end pause and
            // resume the cine, and the end commits the result to the display set.
            _displayControl.DragOpBeginning += OnDisplayControlDragOperationBeginning;
            _displayControl.DragOpPerformed += OnDisplayControlDragOperationPerformed;
            _displayControl.DragOpEnded += OnDisplayControlDragOperationEnded;

            // create the cine controller
            _cineController = new CineController();
            // FrameChanged is the only path by which new frames reach the image control.
            _cineController.FrameChanged += OnFrameChanged;

            // build the VCR controls
            _vcrControls = new VcrPanel();
            // The panel's buttons act on the same controller, so its state and this box's
            // CinePlaying, CinePaused and CineStopped always agree.
            _vcrControls.CineController = _cineController;
            _vcrControls.BackColor = Color.FromArgb(50, 50, 50);

            // register the image control with the PacsViewer so that it handles mouse clicks, etc
            App.Instance.MainForm.ToolManager.RegisterImageControlForMouseClicks(_displayControl);

            // layout the form
            _vcrControls.Visible = true;
            _displayControl.Visible = true;
            // The image control is added before the VCR panel. OnResize sets both positions
            // explicitly.
            this.Controls.Add(_displayControl);
            this.Controls.Add(_vcrControls);
            
        }

        public bool CinePlaying
        {
            // Exactly one of CinePlaying, CinePaused and CineStopped is true, depending on the
            // controller's CurrentState.
            get { return _cineController.CurrentState == CineController.CineState.Playing; }
        }
        public bool CinePaused
        {
            get { return _cineController.CurrentState == CineController.CineState.Paused; }
        }
        public bool CineStopped
        {
            get { return _cineController.CurrentState == CineController.CineState.Stopped; }
        }
        public override SeriesViewMode ViewMode { get { return SeriesViewMode.Cine; } }

        private Modality CurrentModality
        {
            get
            {
                // Defaults to Modality.All when there is no document, no modality string, no
                // abbreviation table, or no match. Otherwise the index of the matching
                // abbreviation becomes the enum value: a match at Abbreviations[3] gives
                // (Modality)3.
                Modality modObject = Modality.All;
                if (this.DisplaySetDocument != null && this.DisplaySetDocument.DocumentData.Modality != null)
                {
                    string modality = this.DisplaySetDocument.DocumentData.Modality;

                    string[] modalityValues = ModalityValues.Abbreviations;
                    int modalityCount = 24;
                    if (modalityValues != null)
                    {
                        // Only the first 24 abbreviations are compared.
                        for (int i = 0; i < modalityCount; i++)
                        {
                            if (modality == modalityValues[i])
                            {
                                modObject = (Modality)i;
                                break;
                            }
                        }
                    }
                }
                return modObject;
            }
        }


        public void PauseCine()
        {
            _cineController.Pause(false);
        }

        public override void PerformOperation(ref ImageBoxCommand command)
        {
            // Success is preset and is replaced only when the command falls through to the default
            // case.
            command.CommandStatus = ImageBoxCommand.Status.Success;
            switch (command.Command)
            {
                // Command 0 toggles stretch on the set's images, and command 8 opens the tool
                // context menu.
                case 0:
                    NoZoomImages();
                    break;
                case 8:
                    ShowContextMenu();
                    break;
                default:
                    command.CommandStatus = ImageBoxCommand.Status.UnknownCommand;
                    break;
            }
        }

        public void StartCine()
        {
            _cineController.Play();
        }

        public void StopCine()
        {
            _cineController.Stop();
        }

        public void MoveFirst()
        {
            // Frame navigation needs a set with at least one image and a cine that is not playing.
            // While it plays, these calls are ignored.
            if (DisplaySetDocument != null)
            {
                if (DisplaySetDocument.ImageCount > 0)
                {
                    if (this.CineStopped || this.CinePaused)
                    {
                        _cineController.MoveToStart();
                    }
                }
            }
        }

        public void MoveLast()
        {
            if (DisplaySetDocument != null)
            {
                if (DisplaySetDocument.ImageCount > 0)
                {
                    if (this.CineStopped || this.CinePaused)
                    {
                        _cineController.MoveToEnd();
                    }
                }
            }
        }

        public void NextItem()
        {
            if (DisplaySetDocument != null)
            {
                if (DisplaySetDocument.ImageCount > 0)
                {
                    if (this.CineStopped || this.CinePaused)
                    {
                        _cineController.NextFrame();
                    }
                }
            }
        }

        public void NextPage()
        {
        }

        public void PreviousItem()
        {
            if (DisplaySetDocument != null)
            {
                if (DisplaySetDocument.ImageCount > 0)
                {
                    if (this.CineStopped || this.CinePaused)
                    {
                        _cineController.PreviousFrame();
                    }
                }
            }
        }

        public void PreviousPage()
        {
        }

        public int Level
        {
            // Reads 0 when no display set is attached.
            get { return DisplaySetDocument == null ? 0 : DisplaySetDocument.Level; }
            set
            {
                if (DisplaySetDocument != null)
                {
                    // Passes the set's current window unchanged, so only the level moves. Window
                    // does the reverse.
                    DisplaySetDocument.SetImageWindowLevel(this.DisplaySetDocument.Window, value, true, true);
                }
            }
        }

        public int Window
        {
            get { return DisplaySetDocument == null ? 0 : DisplaySetDocument.Window; }
            set
            {
                if (DisplaySetDocument != null)
                {
                    DisplaySetDocument.SetImageWindowLevel(value, this.DisplaySetDocument.Level, true, true);
                }
            }
        }

        public void InvertWindowLevel()
        {
            if (DisplaySetDocument != null)
            {
                // No source image is passed. The toggle applies to the display set's images as a
                // whole.
                DisplaySetDocument.PerformOperationOnImages(
                        ImageDocumentViewModel.Operation.TOGGLE_INVERTED, 
                        null, 
                        false,
                        false);
            }
        }

        public void SetWindowAndLevel(int window, int level, bool applyToAll)
        {
            if (DisplaySetDocument != null)
            {
                // Applies to the display set's images, as Level and Window do.
                DisplaySetDocument.SetImageWindowLevel(window, level, true, true);
            }

        }

        #region Magnify Methods
        public void RefreshMagnifyImage(Point point)
        {
            if (_displayControl != null)
            {
                // Magnification redraws the whole image control rather than a region.
                _displayControl.Invalidate();
            }
        }

        public bool MagnifyMode
        {
            get
            {
                return _displayControl.MagnifyMode;
            }
            set
            {
                _displayControl.MagnifyMode = value;
            }
        }
        #endregion

        #region Events
        private void OnDisplayControlMouseDown(object sender, MouseEventArgs e)
        {
            // pause the cine if it's playing
            if (this.CinePlaying)
            {
                // PauseCine is called before the flag is set. The flag marks this pause as one the
                // mouse release must undo.
                PauseCine();
                _forcedPause = true;
            }
        }

        private void OnDisplayControlMouseUp(object sender, MouseEventArgs e)
        {
            if (_forcedPause)
            {
                // The flag is cleared before restarting, so a later drag end for the same gesture
                // does not call StartCine a second time.
                _forcedPause = false;
                StartCine();
            }
        }

        private void OnDisplayControlDragDrop(object sender, DragEventArgs e)
        {
            IDragDropValueProvider data = null;
            // The first format whose data implements IDragDropValueProvider is used. Other
            // payloads are dropped silently.
            foreach (string format in e.Data.GetFormats())
            {
                if ((data = e.Data.GetData(format) as IDragDropValueProvider) != null)
                {
                    break;
                }
            }
            // Only a payload carrying a display set is passed to the base drop handling.
            if (data != null && data.IsValueOfType(typeof(DisplaySetDocumentViewModel)))
            {
                OnDragDrop(e);
            }
        }

        private void OnDisplayControlDragOperationBeginning(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
        {
            // Only these three modes pause playback. Other drag modes, such as rapid scroll, let
            // the cine keep running.
            switch ((ImageControl.ImageDragMode)e.Mode)
            {
                case ImageControl.ImageDragMode.WINDOW_LEVEL:
                case ImageControl.ImageDragMode.ZOOM:
                case ImageControl.ImageDragMode.PAN:
                    // pause the cine if it's playing
                    if (this.CinePlaying)
                    {
                        this.PauseCine();
                        // If the mouse press already paused the cine, CinePlaying is false here
                        // and the flag is left as the press set it.
                        _forcedPause = true;
                    }
                    break;
            }   // switch
        }   // dragOpBeginning

        /// <summary>
        /// Keeps the zoom of the given image for the display set and gives it to every image.
        /// </summary>
        private void CommitZoom(ImageDocumentViewModel imageDoc)
        {
            // Saves the source image's zoom type, level and center on the display set, then pushes
            // that zoom to the set's images with imageDoc as the source.
            DisplaySetDocument.SetZoom(new ZoomProperties { Type = imageDoc.ImageView.ZoomType, Level = imageDoc.ImageView.ZoomLevel, Center = imageDoc.ImageView.ZoomCenter });
            DisplaySetDocument.PerformOperationOnImages(ImageDocumentViewModel.Operation.SET_ZOOM_LEVEL, imageDoc, false, false);
        }

        private void OnDisplayControlDragOperationEnded(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
        {
            // dm is null when the control's document is not an ImageDocumentViewModel. Nothing is
            // then copied, but a forced pause is still resumed.
            ImageDocumentViewModel dm = ((ImageControl)sender).Document as ImageDocumentViewModel;
            switch ((ImageControl.ImageDragMode)e.Mode)
            {
                case ImageControl.ImageDragMode.WINDOW_LEVEL:
                    if (dm != null)
                    {
                        // The window-level set interactively on the shown frame is copied to the
                        // display set's images, so later frames match.
                        DisplaySetDocument.PerformOperationOnImages(
                            ImageDocumentViewModel.Operation.SET_WIN_LEVEL,
                            dm,
                            false,
                            false);
                    }
                    break;
                case ImageControl.ImageDragMode.ZOOM:
                case ImageControl.ImageDragMode.PAN:
                    if (dm != null)
                    {
                        CommitZoom(dm);
                    }
                    break;
            }   // switch

            // Resumes only a pause this gesture caused, and clears the flag first so the mouse-up
            // handler does not restart the cine again.
            if (_forcedPause)
            {
                _forcedPause = false;
                StartCine();
            }
        }   // dragOpEnded

        private void OnDisplayControlDragOperationPerformed(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
        {
            ImageDocumentViewModel dm = ((ImageControl)sender).Document as ImageDocumentViewModel;
            switch ((ImageControl.ImageDragMode)e.Mode)
            {
                case ImageControl.ImageDragMode.RAPID_SCROLL:
                    // Rapid scroll does not change frames here. Its vertical movement changes the
                    // playback rate through AdjustCineFrameRate.
                    AdjustCineFrameRate(e.Deltas.Y);
                    break;
            }   // switch
        }   // dragOpPerformed

        private void OnDisplayControlDragOver(object sender, DragEventArgs e)
        {
            // Forwards to the base box's drag-over handling so the image control accepts the same
            // drags as the box.
            base.OnDragOver(e);
        }
        #endregion

        #region Overrides
        protected override void OnDisplaySetChanging(DisplaySetDocumentViewModel currentView)
        {
            base.OnDisplaySetChanging(currentView);

            // Any loading message for the outgoing set is closed before the switch.
            CloseDisplaySetMessagePanel();
            // stop the cine if it is playing when the series changes..
            if (this.CinePlaying || this.CinePaused)
            {
                // Stopping before detaching keeps the controller from stepping through a set that
                // is being replaced.
                this.StopCine();
            }

            this._cineSelectedImages = false;
            // Clearing the shown image and ObjectToCine leaves nothing from the old set on screen
            // until InitializeCine runs for the new one.
            _displayControl.Document = null;
            _cineController.ObjectToCine = null;

        }

        /// <summary>
        /// View-setting changes only need a repaint of the current frame.
        /// </summary>
        protected override void OnDisplaySetViewSettingsChanged(object sender, EventArgs e)
        {
            // redraw the image
            _displayControl.Invalidate();
        }

        protected override void OnDisplaySetChanged(DisplaySetDocumentViewModel newView)
        {
            base.OnDisplaySetChanged(newView);

            // set the title
            base.Text = string.Format(Strings.R_CineImageBox0001, (newView == null ? Strings.R_CineImageBox0002 : newView.DocumentData.SeriesDescription));

            // Only a fully loaded set can be played right away. A loading set waits for
            // OnDisplaySetStatusChanged to report Loaded.
            if (DisplaySetDocument != null && DisplaySetDocument.State == DocumentState.Loaded)
            {
                InitializeCine();
                if (DataContext.AutoStartCine)
                {
                    StartCine();
                }
            }
            else
            {
                // The VCR panel stays disabled until InitializeCine finds a set with images.
                if (_vcrControls.Enabled)
                {
                    _vcrControls.Enabled = false;
                }

                // The loading message appears only in the Loading state. It is closed when the
                // Loaded status arrives or the set changes.
                if (DisplaySetDocument != null && DisplaySetDocument.State == DocumentState.Loading)
                {
                    OpenDisplaySetMessagePanel(Strings.R_LoadingDisplaySetMessagePanel0001);
                }
            }
        }

        protected override void OnDisplaySetStatusChanged(DicomDocument document, DocumentState status)
        {
            base.OnDisplaySetStatusChanged(document, status);
            // This is the second path into InitializeCine, used for a set that finished loading
            // after it was assigned.
            if (status == DocumentState.Loaded)
            {
                CloseDisplaySetMessagePanel();
                InitializeCine();
                if (DataContext.AutoStartCine)
                {
                    StartCine();
                }
            }
        }

        void OnFrameChanged(object sender, EventArgs e)
        {
            // When the event comes from a thread other than the control's, it is re-invoked on the
            // UI thread before touching the image control.
            if (base.InvokeRequired)
            {
                base.Invoke(new EventHandler(OnFrameChanged), new object[] { sender, e });
            }
            else
            {
                if (DisplaySetDocument != null && DisplaySetDocument.ImageCount > 0)
                {
                    // The frame index is read from the display set's CurrentFrame. With selected
                    // images, that index is applied to SelectedImageDocuments instead of the full
                    // image list.
                    if (_cineSelectedImages)
                    {
                        this._displayControl.Document = DisplaySetDocument.SelectedImageDocuments[DisplaySetDocument.CurrentFrame];
                    }
                    else
                    {
                        this._displayControl.Document = DisplaySetDocument[DisplaySetDocument.CurrentFrame];
                    }
                }
            }
        }

        private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "PreferredPlaybackSequencing":
                    // Only the playback-sequencing preference is tracked live. Frame-rate
                    // preferences are read again only at the next InitializeCine.
                    _cineController.PlaybackMode = DataContext.PreferredPlaybackSequencing;
                    break;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // we have to consider multiple monitors to determine the size of the image display;
            // the vcr controls should be treated like a toolbar so they apear on the same monitor as
            // the toolbar.  To do so, we have to interscet up to 4 rectangles and find the one with the
            // most width; this will allow us to decide what monitor to place the controls.

            Rectangle[] monitors = App.Instance.MainForm.ScreenRects;
            // Holds the part of the box shown on each monitor that overlaps it, in client
            // coordinates.
            List<Rectangle> visibleBounds = new List<Rectangle>();
            foreach (Rectangle screen in monitors)
            {
                Rectangle intersection = Rectangle.Intersect(
                    ClientRectangle, RectangleToClient(screen));
                // Monitors that do not overlap the box give an empty intersection and are skipped.
                if (intersection.Width > 0 && intersection.Height > 0)
                {
                    visibleBounds.Add(intersection);
                }
            }

            // search for the largest rectangle by area in the monitors list
            Rectangle maxArea = new Rectangle();
            foreach (Rectangle rect in visibleBounds)
            {
                // If no monitor overlaps, maxArea stays empty, so the VCR panel gets zero width
                // and the image control gets empty bounds.
                if ((rect.Width * rect.Height) > (maxArea.Width * maxArea.Height))
                {
                    maxArea = rect;
                }
            }

            // now place the controls
            _vcrControls.Top = ClientRectangle.Bottom - _vcrControls.Height;
            // The VCR panel sits along the bottom of the box and spans only the chosen monitor's
            // strip of the box.
            _vcrControls.Left = maxArea.Left;
            _vcrControls.Width = maxArea.Width;
            // Trims the image so it ends where the panel begins. Example: client height 800 and
            // panel height 40 put the panel top at 760, so a 0,0,1000,800 area becomes
            // 0,0,1000,760.
            if (maxArea.Bottom > _vcrControls.Top)
            {
                maxArea.Height = _vcrControls.Top;
            }

            _displayControl.Bounds = maxArea;
        }

        protected override void InitializeDataContext(ImageBoxDefinitionViewModel dataContext)
        {
            base.InitializeDataContext(dataContext);
            // The handler is attached here and removed in DeinitializeDataContext, so a data
            // context that is replaced stops updating the controller.
            dataContext.PropertyChanged += OnDataContextPropertyChanged;
        }

        protected override void DeinitializeDataContext(ImageBoxDefinitionViewModel dataContext)
        {
            base.DeinitializeDataContext(dataContext);
            dataContext.PropertyChanged -= OnDataContextPropertyChanged;
        }

        #endregion

        #region Internal helper methods

        void AdjustCineFrameRate(int delta)
        {
            // Dragging up (negative delta) adds one frame per second up to 60. Dragging down
            // (positive delta) removes one down to 1. Example: at 60, a negative delta does
            // nothing, and at 1, a positive delta does nothing.
            if (delta < 0 && _cineController.DesiredFramesPerSecond + 1 <= 60)
            {
                _cineController.DesiredFramesPerSecond += 1;
            }
            else if (delta > 0 && _cineController.DesiredFramesPerSecond > 0 && _cineController.DesiredFramesPerSecond - 1 >= 1)
            {
                _cineController.DesiredFramesPerSecond -= 1;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The cine is stopped before the controller and panel are disposed, so no frame
                // step lands on disposed controls.
                if (CinePlaying || CinePaused)
                {
                    StopCine();
                }

                 // dispose managed resources
                _vcrControls.Dispose();
                _vcrControls = null;

                // The handler is removed before disposal, so the controller holds no reference
                // back to this box.
                _cineController.FrameChanged -= OnFrameChanged;
                _cineController.Dispose();
                _cineController = null;

                // Detaches every handler added in the constructor except the mouse press and
                // release handlers.
                _displayControl.DragOver -= OnDisplayControlDragOver;
                _displayControl.DragDrop -= OnDisplayControlDragDrop;

                _displayControl.DragOpBeginning -= OnDisplayControlDragOperationBeginning;
                _displayControl.DragOpPerformed -= OnDisplayControlDragOperationPerformed;
                _displayControl.DragOpEnded -= OnDisplayControlDragOperationEnded;
                _displayControl.Dispose();

                // Mirrors the constructor's registration with the tool manager.
                App.Instance.MainForm.ToolManager.UnregisterImageControlForMouseClicks(_displayControl);

                _displayControl = null;

            }
            base.Dispose(disposing);
        }

        private void InitializeCine()
        {
            // initialize the cine controller
            if (DisplaySetDocument != null && DisplaySetDocument.ImageCount > 0)
            {
                // Playback mode and target are set before the first frame is shown, so the panel
                // starts from frame 0 of this set.
                _cineController.PlaybackMode = DataContext.PreferredPlaybackSequencing;
                _cineController.ObjectToCine = DisplaySetDocument;

                // Shows the first image right away instead of waiting for the first FrameChanged.
                _displayControl.Document = DisplaySetDocument[0];

                if (!_vcrControls.Enabled) _vcrControls.Enabled = true;

                // More than one selected image switches OnFrameChanged to SelectedImageDocuments.
                // With one or none selected, the whole set is played.
                if (DisplaySetDocument.SelectedImageDocuments.Count > 1)
                {
                    _cineSelectedImages = true;
                }
                else
                {
                    _cineSelectedImages = false;
                }

                // The recommended rate is the default. It is replaced below when the DICOM rate is
                // used and positive.
                _cineController.DesiredFramesPerSecond = DataContext.RecommendedDisplayFrameRate;
                if (DataContext.UseDicomFrameRate)
                {
                    ImageDicomFileDocumentViewModel dicomImage = DisplaySetDocument[0].ImageView.DicomImage;
                    // The rate is taken from the first image only. The cast to uint drops the
                    // fraction, so 29.97 becomes 29, and a value of 0 or less keeps the
                    // recommended rate.
                    if (dicomImage.FramesPerSecond > 0.0f)
                    {
                        _cineController.DesiredFramesPerSecond = (uint)dicomImage.FramesPerSecond;
                    }
                }
            }
        }

        private void NoZoomImages()
        {
            if (this.DisplaySetDocument != null)
            {
                // Stretch is toggled for the display set's images, with no single source image.
                DisplaySetDocument.PerformOperationOnImages(
                        ImageDocumentViewModel.Operation.TOGGLE_STRETCH,
                        null,
                        false,
                        false);
            }
        }

        private void ShowContextMenu()
        {
            ContextMenuStrip cms = new ContextMenuStrip();
            cms.DropShadowEnabled = false;

            // Items for the current modality come first. When that modality is not All, a
            // separator and then the All items follow. For All itself, the All items are added
            // only once.
            Modality modType = CurrentModality;
            // for the current modality configured, grab the tool menu items
            App.Instance.Preferences.Tool.AddItemsToImageControlContextMenu(
                    modType,
                    cms,
                    new EventHandler(((LightBox)ParentForm).OnToolStripItemClick));
            if (modType != Modality.All)
            {
                ToolStripSeparator divider = new ToolStripSeparator();
                divider.Tag = CustomToolbar.SEPARATOR_NAME;
                cms.Items.Add(divider);

                App.Instance.Preferences.Tool.AddItemsToImageControlContextMenu(
                        Modality.All,
                        cms,
                        new EventHandler(((LightBox)ParentForm).OnToolStripItemClick));
            }

            // An empty menu is not shown. The menu opens at the current cursor position.
            if (cms.Items.Count > 0)
            {
                cms.Show(Control.MousePosition);
            }
        }
        #endregion
    }
}
