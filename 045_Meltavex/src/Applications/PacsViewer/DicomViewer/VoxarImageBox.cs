/*
 * Hosts a separate 3D control inside an MPR image box and forwards the box's viewing commands to
 * it. The control is created only once a loaded display set arrives, either at once in
 * OnDisplaySetChanged or later when OnDisplaySetStatusChanged reports Loaded. Each path runs
 * InitializeVoxarControl before LoadImages. The single field _voxarControl is the shared state:
 * while it is null, window, level, rotation, zoom and layout calls do nothing or return zero. Load
 * failures, a null display set and disposal all go through DisposeVoxarControl, so the next loaded
 * display set starts with a new control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.Dialogs;
using Meltavex.Instrumentation;
using Meltavex.Libraries.Viewer.Extensions.AdvancedImaging;
using Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    internal sealed class VoxarImageBox : MipMprImageBox
    {
        /// <summary>
        /// Null before the first loaded display set, after the display set is cleared, after a
        /// failed load and after disposal. Every forwarding member checks it for null first.
        /// </summary>
        private VoxarControl _voxarControl;

        /// <summary>
        /// No child control is built here; the hosted control is created only when a loaded display
        /// set arrives.
        /// </summary>
        public VoxarImageBox()
        {
            
        }

        /// <summary>
        /// Always reports MPR, whatever the hosted control's slab rendering method is.
        /// </summary>
        public override SeriesViewMode ViewMode
        {
            get { return SeriesViewMode.MPR; }
        }

        /// <summary>
        /// The setter stores the value in the base first and then passes base.Preferences, not
        /// value, to the control, so the control receives whatever the base keeps. With no control
        /// yet, InitializeVoxarControl later hands Preferences to the new control's constructor.
        /// </summary>
        public override MprPreferences Preferences
        {
            get
            {
                return base.Preferences;
            }
            set
            {
                base.Preferences = value;
                if (_voxarControl != null)
                {
                    _voxarControl.Preferences = base.Preferences;
                }
            }
        }

        /// <summary>
        /// Only the tiled-zoom and layout commands are handled. Any other command id falls through
        /// the switch unhandled, and the base implementation is not called.
        /// </summary>
        public override void PerformOperation(ref ImageBoxCommand command)
        {
            switch (command.Command)
            {
                case (uint)ImageBoxCommands.ZoomImagesTiled:
                    AutosizeImages();
                    break;
                case (uint)ImageBoxCommands.ChooseItemLayout:
                    ChooseImageLayout();
                    break;
            }
        }
        
        #region Overrides of MipMprImageBox
        public override int Level
        {
            // Only the ortho level is read, cast to int, or 0 when no control exists. The
            // specialised view's level is never read back here.
            get
            {
                if (_voxarControl != null)
                {
                    return (int)_voxarControl.OrthoLevel;
                }
                return 0;
            }
            set
            {
                // The ortho views always take the new level; the specialised view takes it only
                // when it is present.
                if (_voxarControl != null)
                {
                    _voxarControl.OrthoLevel = value;

                    if (_voxarControl.SpecializedIsPresent)
                    {
                        // The specialised view's window and level are written only while its slab
                        // rendering method is the plain average (AvIP, the MPR slab). A MIP view is
                        // switched to it for the write and switched back afterwards, so the user
                        // still sees MIP. Any other method is left as it is.
                        var isMip = (_voxarControl.SlabRenderingMethod == SlabRenderingMethod.MIP);
                        if (isMip)
                        {
                            _voxarControl.SlabRenderingMethod = SlabRenderingMethod.AvIP;
                        }
                        _voxarControl.SpecializedLevel = value;
                        if (isMip)
                        {
                            _voxarControl.SlabRenderingMethod = SlabRenderingMethod.MIP;
                        }
                    }
                }
            }
        }

        public override int Window
        {
            // Reads the ortho window cast to int, or 0 with no control, mirroring the Level
            // getter.
            get
            {
                if (_voxarControl != null)
                {
                    return (int)_voxarControl.OrthoWindow;
                }
                return 0;
            }
            set
            {
                if (_voxarControl != null)
                {
                    _voxarControl.OrthoWindow = value;

                    if (_voxarControl.SpecializedIsPresent)
                    {
                        // This follows the same MIP-to-AvIP-and-back order as the Level setter. The
                        // rendering method that was active before the write is the one active
                        // after it.
                        var isMip = (_voxarControl.SlabRenderingMethod == SlabRenderingMethod.MIP);
                        if (isMip)
                        {
                            _voxarControl.SlabRenderingMethod = SlabRenderingMethod.AvIP;
                        }
                        _voxarControl.SpecializedWindow = value;
                        if (isMip)
                        {
                            _voxarControl.SlabRenderingMethod = SlabRenderingMethod.MIP;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any exception from the control's inversion is swallowed, so a failed inversion leaves
        /// the view unchanged without telling the user.
        /// </summary>
        public override void InvertWindowLevel()
        {
            try
            {
                if (_voxarControl != null)
                {
                    _voxarControl.InvertWindowLevel();
                }
            }
            catch { }
        }

        /// <summary>
        /// Window is written before level through the two property setters. In MIP mode the
        /// specialised view is therefore switched to AvIP and back twice, once per value.
        /// </summary>
        public override void SetWindowAndLevel( int window, int level, bool applyToAll )
        {
            Window = window;
            Level = level;
        }

        /// <summary>
        /// A horizontal flip maps to the Mirror180 rotation. Without a specialised view the user is
        /// warned instead, and with no control nothing happens. Exceptions from the rotation or
        /// from the warning dialog are swallowed.
        /// </summary>
        public override void FlipImageHorizontal()
        {
            if (_voxarControl != null)
            {
                try
                {
                    if (_voxarControl.SpecializedIsPresent)
                    {
                        _voxarControl.Rotate( MPRViewRotation.Mirror180 );
                    }
                    else
                    {
                        ShowSpecializedNotPresentWarningDialog();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Same pattern as FlipImageHorizontal, using Flip180 for a vertical flip.
        /// </summary>
        public override void FlipImageVertical()
        {
            if (_voxarControl != null)
            {
                try
                {
                    if (_voxarControl.SpecializedIsPresent)
                    {
                        _voxarControl.Rotate( MPRViewRotation.Flip180 );
                    }
                    else
                    {
                        ShowSpecializedNotPresentWarningDialog();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Same pattern as FlipImageHorizontal, using RotateClockwise.
        /// </summary>
        public override void RotateImageClockwise()
        {
            if (_voxarControl != null)
            {
                try
                {
                    if (_voxarControl.SpecializedIsPresent)
                    {
                        _voxarControl.Rotate( MPRViewRotation.RotateClockwise );
                    }
                    else
                    {
                        ShowSpecializedNotPresentWarningDialog();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Same pattern as FlipImageHorizontal, using RotateCounterclockwise.
        /// </summary>
        public override void RotateImageCounterClockwise()
        {
            if (_voxarControl != null)
            {
                try
                {
                    if (_voxarControl.SpecializedIsPresent)
                    {
                        _voxarControl.Rotate( MPRViewRotation.RotateCounterclockwise );
                    }
                    else
                    {
                        ShowSpecializedNotPresentWarningDialog();
                    }
                }
                catch { }
            }
        }
        #endregion

        /// <summary>
        /// Runs before the display set is replaced. It closes any loading message panel and clears
        /// the control's images, but keeps the control so OnDisplaySetChanged can reuse it.
        /// </summary>
        protected override void OnDisplaySetChanging( DisplaySetDocumentViewModel currentView )
        {
            base.OnDisplaySetChanging( currentView );
            CloseDisplaySetMessagePanel();
            if (_voxarControl != null)
            {
                _voxarControl.ClearContent();
            }
        }

        protected override void OnDisplaySetChanged( DisplaySetDocumentViewModel newView )
        {
            base.OnDisplaySetChanged( newView );

            try
            {
                // A loaded display set creates the control if needed and loads it at once. One
                // still loading gets a message panel and waits for OnDisplaySetStatusChanged. A
                // null display set disposes the control.
                if (newView != null)
                {
                    if (newView.State == DocumentState.Loaded)
                    {
                        if (_voxarControl == null)
                        {
                            InitializeVoxarControl();
                        }
                        LoadImages();
                    }
                    else
                    {
                        OpenDisplaySetMessagePanel( Strings.R_LoadingDisplaySetMessagePanel0001 );
                    }
                }
                else if (newView == null && _voxarControl != null)
                {
                    DisposeVoxarControl();
                }
            }
            catch ( Exception fatalException )
            {
                Logging.Default.Error( Strings.R_VoxarImageBox0001, fatalException, newView.GetContext() );
                if (_voxarControl == null)
                {
                    AddVoxarFailControl( Strings.R_VoxarImageBox0002, fatalException );
                }
                else
                {
                    AddVoxarFailControl( Strings.R_VoxarImageBox0003, fatalException );
                }

                DisposeVoxarControl();
            }
        }

        /// <summary>
        /// Matches the signature of OnDisplaySetStatusChanged, so BeginInvoke can call that method
        /// again on the UI thread.
        /// </summary>
        private delegate void OnDisplaySetStatusChangedDelegate( DicomDocument study, DocumentState relatedStudies );

        protected override void OnDisplaySetStatusChanged( DicomDocument document, DocumentState newStatus )
        {
            // Status events may arrive off the UI thread. The call is queued to the control's
            // thread and this invocation returns at once, so the code below runs only on the UI
            // thread.
            if (InvokeRequired)
            {
                BeginInvoke( new OnDisplaySetStatusChangedDelegate( OnDisplaySetStatusChanged ), document, newStatus );
                return;
            }

            base.OnDisplaySetStatusChanged( document, newStatus );

            // Only the change to Loaded acts here; every other status reaches just the base. This
            // is the deferred half of the still-loading branch in OnDisplaySetChanged.
            if (newStatus == DocumentState.Loaded)
            {
                CloseDisplaySetMessagePanel();
                try
                {
                    if (_voxarControl == null)
                    {
                        InitializeVoxarControl();
                    }
                    LoadImages();
                }
                catch ( Exception fatalException )
                {
                    // Same failure handling as OnDisplaySetChanged: log, show the fail label and
                    // error box with a message chosen by whether a control exists, then dispose.
                    Logging.Default.Error( Strings.R_VoxarImageBox0001, fatalException, document.GetContext() );
                    if (_voxarControl == null)
                    {
                        AddVoxarFailControl( Strings.R_VoxarImageBox0002, fatalException );
                    }
                    else
                    {
                        AddVoxarFailControl( Strings.R_VoxarImageBox0003, fatalException );
                    }

                    DisposeVoxarControl();
                }
            }
        }

        private void OnImagesLoaded( object sender, EventArgs e )
        {
        }

        private void OnResetControl( object sender, EventArgs e )
        {
        }

        /// <summary>
        /// The overrides are also the handlers subscribed to the control's BeginCapture and
        /// EndCapture events, so IsBusy stays true from one event to the other.
        /// </summary>
        protected override void OnBeginCapture()
        {
            base.OnBeginCapture();
            IsBusy = true;
        }

        protected override void OnEndCapture()
        {
            base.OnEndCapture();
            IsBusy = false;
        }

        protected override void Dispose( bool disposing )
        {
            // The hosted control is disposed only on explicit disposal, not on the finalizer path.
            if (disposing)
            {
                if (_voxarControl != null)
                {
                    DisposeVoxarControl();
                }
            }

            base.Dispose( disposing );
        }

        #region Implementation

        /// <summary>
        /// The red label shows a fixed resource text, not message. The caller's message goes only
        /// to the Fatal log entry and to the modal error box shown afterwards.
        /// </summary>
        private void AddVoxarFailControl( string message, Exception exception )
        {
            var failMessage = new Label()
                                  {
                                      Dock = DockStyle.Fill,
                                      Font = new System.Drawing.Font( DefaultFont.FontFamily, 16, FontStyle.Bold ),
                                      Text = Strings.R_VoxarImageBox0004,
                                      ForeColor = Color.Red,
                                      TextAlign = ContentAlignment.MiddleCenter,
                                      Enabled = true,
                                      Visible = true
                                  };
            Controls.Add( failMessage );
            Logging.Default.Error( String.Format( Strings.R_VoxarImageBox0008, message ), ErrorSeverity.Fatal, exception );
            ErrorBox.Show( message, (AggregateException)null, Strings.R_VoxarImageBox0005 );
        }

        private void DisposeVoxarControl()
        {
            // The control is removed from Controls and its five events are unsubscribed before
            // ClearContent and Dispose, so none of this box's handlers run during teardown.
            // Nulling the field last turns every forwarding member into a no-op.
            if (_voxarControl != null)
            {
                Controls.Remove( _voxarControl );
                _voxarControl.ImagesLoaded -= OnImagesLoaded;
                _voxarControl.ResetControl -= OnResetControl;
                _voxarControl.ImageCaptured -= OnImageCaptured;
                _voxarControl.BeginCapture -= OnBeginCapture;
                _voxarControl.EndCapture -= OnEndCapture;

                _voxarControl.ClearContent();

                _voxarControl.Dispose();
                _voxarControl = null;
            }
        }

        private void InitializeVoxarControl()
        {
            // The field is assigned before Controls.Add. If a later step throws, the caller's
            // catch sees a non-null control and disposes it. If the constructor throws, the field
            // stays null.
            _voxarControl = new VoxarControl(Preferences);

            Controls.Add( _voxarControl );

            _voxarControl.Dock = DockStyle.Fill;
            _voxarControl.Enabled = true;
            _voxarControl.Visible = true;

            // These five subscriptions are the same five that DisposeVoxarControl removes.
            _voxarControl.ImagesLoaded += OnImagesLoaded;
            _voxarControl.ResetControl += OnResetControl;
            _voxarControl.ImageCaptured += OnImageCaptured;
            _voxarControl.BeginCapture += OnBeginCapture;
            _voxarControl.EndCapture += OnEndCapture;
        }

        private void LoadImages()
        {
            // Precondition: InitializeVoxarControl has already run.
            if (_voxarControl == null)
            {
                throw new InvalidOperationException( Strings.R_VoxarImageBox0006 );
            }

            // The previous cursor is restored in finally, even when loading throws.
            var cursor = Cursor;
            Cursor = Cursors.WaitCursor;

            try
            {
                var imageList = DisplaySetDocument.SelectedImageDocuments;
                // A selection of two or more images is loaded as it is. With zero or one selected,
                // the list from SelectedImageDocuments is cleared and refilled with every image of
                // the display set, each retrieved first. For example, one selected image in a
                // 120-image set loads all 120.
                if (imageList.Count < 2)
                {
                    imageList.Clear();
                    var imgDocs = DisplaySetDocument.GetImageList();
                    // If GetImageList returns null, the list stays empty and an empty array is
                    // passed to the control.
                    if (imgDocs != null)
                    {
                        foreach (var doc in imgDocs)
                        {
                            doc.Retrieve();
                            imageList.Add( doc );
                        }
                    }
                }

                // The array keeps the list's order, taking the DicomImage of each image's view.
                var imageDocs = new ImageDicomFileDocumentViewModel[imageList.Count];
                for (var i = 0; i < imageDocs.Length; i++)
                {
                    imageDocs[i] = imageList[i].ImageView.DicomImage;
                }

                _voxarControl.LoadDicomImages( imageDocs );
            }
            finally
            {
                Cursor = cursor;
            }
        }

        private void AutosizeImages()
        {
            // Zooms the ortho views and then the specialised view to their volume of interest. A
            // throw in the first call skips the second, and both kinds of failure are swallowed.
            if (_voxarControl != null)
            {
                try
                {
                    _voxarControl.ZoomOrthosShowVOI();
                    _voxarControl.ZoomSpecializedShowVOI();
                }
                catch { }
            }
        }

        private void ChooseImageLayout()
        {
            // The dialog opens at the mouse position, preselected with the control's current
            // layout when a control exists.
            var layoutDialog = new MprImageLayoutDialog();
            layoutDialog.StartPosition = FormStartPosition.Manual;
            layoutDialog.Location = new Point( Cursor.Position.X, Cursor.Position.Y );
            if (_voxarControl != null)
            {
                layoutDialog.ImageLayout = _voxarControl.ImageLayout;
            }
            // The layout is applied only on OK and only if a control still exists when the dialog
            // closes.
            if (layoutDialog.ShowDialog() == DialogResult.OK)
            {
                if (_voxarControl != null)
                {
                    _voxarControl.ImageLayout = layoutDialog.ImageLayout;
                }
            }
        }
        
        /// <summary>
        /// Turns cine playback on or off; does nothing without a control.
        /// </summary>
        private void ToggleCine()
        {
            if (_voxarControl != null)
            {
                _voxarControl.CineEnabled = !_voxarControl.CineEnabled;
            }
        }

        /// <summary>
        /// Acts only when a control with a specialised view exists. Unlike the Window and Level
        /// setters, it leaves the ortho views unchanged.
        /// </summary>
        private void SetSpecializedWindowLevel( int window, int level )
        {
            if (_voxarControl != null && _voxarControl.SpecializedIsPresent)
            {
                // Window and level are both written inside a single AvIP interval. The method is
                // switched at most once each way, rather than once per value.
                var isMip = (_voxarControl.SlabRenderingMethod == SlabRenderingMethod.MIP);
                if (isMip)
                {
                    _voxarControl.SlabRenderingMethod = SlabRenderingMethod.AvIP;
                }
                _voxarControl.SpecializedWindow = window;
                _voxarControl.SpecializedLevel = level;
                if (isMip)
                {
                    _voxarControl.SlabRenderingMethod = SlabRenderingMethod.MIP;
                }
            }
        }

        /// <summary>
        /// Modal message box owned by this box. The rotation and flip commands call it when no
        /// specialised view is present.
        /// </summary>
        private void ShowSpecializedNotPresentWarningDialog()
        {
            MessageBox.Show( this, Strings.R_VoxarImageBox0007 );
        }

        #endregion Implementation
    }
}
