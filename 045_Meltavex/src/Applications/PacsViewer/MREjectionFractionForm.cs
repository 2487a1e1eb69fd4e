/*
 * Runs a maximized dialog that works out volumes and an ejection fraction for one series. The
 * series is split into subseries by patient position and shown one at a time in a selection box,
 * beside a box that cross-localizes the study's other series. Images dragged from the selection
 * box into the systole or diastole panel are copied, along with every image in the other subseries
 * that has the same time sequence, and each copy is recorded against its subseries in
 * _diastoleSystolePair. Outlines drawn on the copies become volumes (point count times voxel
 * size), summed over all subseries and written to an HTML report built from a server template, or,
 * if that throws, drawn into a secondary-capture DICOM image. The constructor must build both
 * image boxes before it loads the subseries, and the subseries trackbar decides which copy each
 * edit box shows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Threading;
using System.Diagnostics;

using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Dicom;
using Meltavex.Libraries.Dicom;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerDicomImaging;
using Annotation = Meltavex.Pacs.ViewerDicomImaging.Annotation;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer
{
    using ZoomProperties = Meltavex.Pacs.ViewerDicomImaging.ZoomProperties;
    using IImageViewSettingsProvider = Meltavex.Pacs.ViewerDicomImaging.IImageViewSettingsProvider;

    public class MREjectionFractionForm : ViewerChildWindow, IImageViewSettingsProvider
    {
        /**********************************************************************************/

        #region Member Variables
        //-----Display constants-----
        private const Int32 RESULTS_IMAGE_WIDTH = 768;
        /// <summary>
        /// Layout of the fallback report table. It is 640 wide starting at x=64, so it ends at 704
        /// inside the 768-pixel square. Six rows of 60 starting at 225 reach 585. The 448-pixel
        /// label column leaves 192 pixels for the values.
        /// </summary>
        private const Int32 TABLE_WIDTH = 640;
        private const Int32 TABLE_TOP = 225;
        private const Int32 LABEL_COLUMN_WIDTH = 448;
        private const Int32 ROW_HEIGHT = 60;
        private const Int32 NUM_ROWS = 6;

        //-----Data structures-----
        List<DisplaySetDocumentViewModel> _subseries;
        /// <summary>
        /// Keyed by the subseries instances that the selection box also holds. Value1 holds the
        /// copied systole image and Value2 the copied diastole image, and each stays null until an
        /// image is dropped on that side. GenerateReport sums over every entry.
        /// </summary>
        Dictionary<DisplaySetDocumentViewModel, ImagePair> _diastoleSystolePair;

        //-----Layout Definitions-----
        ImageBoxDefinition _selectionLayoutDefinition;
        /// <summary>
        /// The selection and cross-localize boxes each get a single-tile layout, so only one image
        /// is visible at a time and the trackbars choose which one.
        /// </summary>
        ImageBoxDefinition _crosslocalizeLayoutDefinition;

        //-----E-Fraction UI Elements-----
        TiledImageBox _crosslocalizeControl;
        TiledImageBox _selectionControl;
        TiledImageBox _systoleControl;
        TiledImageBox _diastoleControl;
        /// <summary>
        /// Set each time an outline drag ends in the matching edit box, and cleared by
        /// LoadEditControls when the subseries changes. They keep the threshold-change subscription
        /// that repaints both boxes.
        /// </summary>
        EjectionFractionAnnotationHolder _diastoleAnnotationHolder;
        EjectionFractionAnnotationHolder _systoleAnnotationHolder;
        /// <summary>
        /// Set by the mark buttons before the annotation tool starts. Its current value is copied
        /// into a new holder whenever an outline drag ends.
        /// </summary>
        EjectionFractionType _annotationType;
        
        Panel _controlPanel;
        
        Button _okBtn;
        Button _cancelButton;

        SplitContainer _leftRightSplitter;
        SplitContainer _selectionSplitter;
        SplitContainer _editSplitter;

        Panel _crossLocalizePanel;
        Panel _selectionPanel;
        Panel _systoleEditPanel;
        Panel _diastoleEditPanel;

        Panel _systoleControlPanel;
        Button _systoleClearButton;

        Panel _diastoleControlPanel;
        Button _diastoleClearButton;
        Button _systoleEraseButton;
        Button _diastoleEraseButton;

        Label _systoleLabel2;
        Label _diastoleLabel2;
        Label _systoleLabel1;
        Label _diastoleLabel1;

        Meltavex.Libraries.WindowsControls.NovaTrackBar _subseriesTrackBar;
        Meltavex.Libraries.WindowsControls.NovaTrackBar _crosslocalizeTrackBar;
        Button _previewBtn;

        //-----Output Data-----
        DisplaySetDocumentViewModel               _sourceSeries      = null;
        /// <summary>
        /// Stays null unless OK produced a DICOM image report, and is exposed to the caller through
        /// EjectionFractionSeries.
        /// </summary>
        DisplaySetDocumentViewModel               _ejectionFractionSeries;
        IDialogPreferenceProvider       _prefProvider      = null;
        private Button _markDiastoleVentricleBtn;
        private Button _markSystoleVentricleBtn;
        /// <summary>
        /// Backing field for OldClientRectangle. This class only stores it and hands it back.
        /// </summary>
        private Rectangle _oldClientRectangle;
        //-----Temporary Output Data-----  
        DisplaySetDocumentViewModel _newSeries;             
        /// <summary>
        /// The preview series and image from the last preview. CleanupResults releases them, and
        /// _shouldDisposeResults makes Dispose do the same.
        /// </summary>
        ImageDocumentViewModel _newImageDVM;
        private FloatingSeriesForm _previewForm;
        private bool _shouldDisposeResults;

        enum State { Systolic, Diastolic, Results };

        /// <summary>
        /// Recorded with each annotation holder. The ventricle buttons choose Ventricle and the
        /// muscle handlers choose Muscle.
        /// </summary>
        enum EjectionFractionType
        {
            Ventricle = 0,
            Muscle    = 1,
        };

        #endregion

        #region Constructors

        public MREjectionFractionForm()
        {
            // This parameterless constructor exists only for the designer. At run time it throws,
            // so the dialog must be built with the series-taking constructor.
            if (!DesignMode)
                throw new NotSupportedException(Strings.QLVAForm0001);

            InitializeComponent();
        }

        /// <summary>
        /// This is the constructor used to launch the ejection fraction dialog
        /// </summary>
        /// <param name="sourceSeries">The series the ejection fraction is measured on</param>
        /// <param name="parent">The form that created this dialog</param>
        /// <param name="prefProvider">The dialog preference provider</param>
        public MREjectionFractionForm(
            DisplaySetDocumentViewModel            sourceSeries,
            Form                                   parent,
            IDialogPreferenceProvider              prefProvider)
            : base(parent, prefProvider)
        {
            InitializeComponent();

            _prefProvider = prefProvider;
            // A new display set is built from the caller's series, with its zoom assigned
            // separately. The subseries split, the report's study and the OK series all use this
            // instance, not the caller's.
            _sourceSeries = new DisplaySetDocumentViewModel(sourceSeries);
            _sourceSeries.Zoom = sourceSeries.Zoom;

            //-----Add mouse event handlers-----
            MouseWheel += OnMouseWheel;

            //-----Initialize the diastolic/systolic data structures-----
            _diastoleSystolePair = new Dictionary<DisplaySetDocumentViewModel, ImagePair>();

            //-----Initialize the cross localize and selection controls-----
            InitializeCrosslocalizeControl();
            // The order matters here. Both image boxes and the subseries trackbar must exist
            // before InitializeDisplaysetDocument fills the selection box and the pair dictionary.
            // Cross-localizing then needs the selection box to already hold a subseries.
            InitializeSelectionControl();
            InitializeDisplaysetDocument(_sourceSeries);
            // Loads every other series in the study and runs a first cross-localize against the
            // subseries now selected.
            LoadCrosslocalizeControl(_sourceSeries);

            //-----Add edit panel event handlers-----
            _systoleEditPanel.DragOver += OnSystoleEditPanelDragOver;
            _systoleEditPanel.DragDrop += OnSystoleEditPanelDragDrop;
            _diastoleEditPanel.DragOver += OnDiastoleEditPanelDragOver;
            _diastoleEditPanel.DragDrop += OnDiastoleEditPanelDragDrop;

            //-----Add button click event handlers-----
            _systoleClearButton.Click  += OnSystoleClearButtonClicked;
            _systoleEraseButton.Click  += OnSystoleEraseButtonClicked;
            _diastoleClearButton.Click += OnDiastoleClearButtonClicked;
            _diastoleEraseButton.Click += OnDiastoleEraseButtonClicked;

            //-----Create and edit panel for the first subseries and render it-----
            SelectSubseries((uint)_subseriesTrackBar.Value);

            //-----Make the form take up the whole screen-----
            WindowState = FormWindowState.Maximized;
        }

        #endregion

        #region Overrides

        protected override void OnClosed(EventArgs e)
        {
            // Annotations left on the edit copies are undone before closing, so that they are not
            // drawn into the study form. A failure is only logged, so the reset steps below still
            // run.
            try
            {
                //-----Erase any annotations that we have open, so that they dont draw into the study form-----
                EraseControlAnnotation(_systoleControl);
                EraseControlAnnotation(_diastoleControl);

            }
            catch (Exception ex)
            {
                string msg = "Unknown error in MR Ejection Fraction-OnClosing()";
                Meltavex.Instrumentation.Logging.Default.Error(msg, ex);
            }

            // Undoes the start time that OnLoad set, and restores the study form's cursor from any
            // annotation tool left active.
            Annotation.StartDate = DateTime.MinValue;
            CommandProcessor.StudyForm_ResetCursor(null);
            base.OnClosed(e);
        }

        #endregion

        #region Event Handlers

        private void OnCrosslocalizeTrackBarValueChanged(object sender, EventArgs e)
        {
            if (_crosslocalizeControl.DataContext != null)
            {
                // Shows the cross-localize series at the trackbar index, then redraws the
                // reference lines for the image currently in the selection box.
                _crosslocalizeControl.DataContext.Document = _crosslocalizeControl.DisplaySetDocuments[_crosslocalizeTrackBar.Value];
                CrossLocalize(_selectionControl);
            }
        }



        /// <summary>
        /// Handles a mouse wheel event and makes it scroll through the appropriate trackbar
        /// </summary>
        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            // The form receives the wheel event, so the code starts at the form and hit-tests
            // downward to find the panel under the pointer.
            Control control = this;
            NovaTrackBar trackbar = null;

            if (control != null)
            {
                Point mousePos = control.PointToScreen(e.Location);

                // Descends one child per pass at the screen position of the pointer, for example
                // form to splitter to panel to image box. It stops at the first box or edit panel
                // it recognises, or when no child is hit or the control has no children.
                while (trackbar == null && control != null && control.HasChildren)
                {
                    Point controlPoint = control.PointToClient(mousePos);
                    control = control.GetChildAtPoint(controlPoint);

                    //-----Get the trackbar to update, if we have found a new control-----
                    if (control != null)
                    {
                        if (control.Equals(_crosslocalizeControl))
                        {
                            trackbar = _crosslocalizeTrackBar;
                        }
                        else if (control.Equals(_selectionControl) || control.Equals(_systoleEditPanel) || control.Equals(_diastoleEditPanel))
                        {
                            // Scrolling over the selection box or either edit panel steps the
                            // subseries trackbar. That trackbar's ValueChanged handler then
                            // reselects the subseries and cross-localizes.
                            trackbar = _subseriesTrackBar;
                        }
                    }
                }
            }

            //-----Change the trackbar scroll position, if we have found one-----
            if (trackbar != null)
            {
                // Any delta above 1 (a wheel-up notch is usually +120) steps up one. Zero and all
                // negative deltas step down, and both directions stop at the trackbar limits.
                if (e.Delta > 1)
                {
                    if (trackbar.Value < trackbar.Maximum)
                    {
                        trackbar.Value += 1;
                    }
                }
                else
                {
                    if (trackbar.Value > trackbar.Minimum)
                    {
                        trackbar.Value -= 1;
                    }
                }
            }
        }

        private void OnCrossLocalizeImageBoxImagesScrolled(object sender, EventArgs e)
        {
            CrossLocalize(_selectionControl);
        }

        /// <summary>
        /// Initiates a crosslocalize.
        /// </summary>
        /// <param name="tiledimageBox">TiledImageBox.</param>
        private void CrossLocalize(TiledImageBox tiledimageBox)
        {
            // Nothing happens until the box has an active child with a loaded DICOM image, as
            // during startup or after the documents are cleared.
            if (tiledimageBox == null || tiledimageBox.ActiveChild == null || tiledimageBox.DisplaySetDocument == null)
            {
                return;
            }

            // Get the image from the selection image box.
            ImageDisplayControl imageDisplayControlFromEditMode = tiledimageBox.ActiveChild as ImageDisplayControl;
            if (imageDisplayControlFromEditMode == null || imageDisplayControlFromEditMode.ImageControl == null ||
                imageDisplayControlFromEditMode.ImageControl.ImageView == null || imageDisplayControlFromEditMode.ImageControl.ImageView.DicomImage == null)
            {
                return;
            }

            // Create an array of images to be cross localized.
            List<ImageDicomFileDocumentViewModel> images = new List<ImageDicomFileDocumentViewModel>(1);
            images.Add(imageDisplayControlFromEditMode.ImageControl.ImageView.DicomImage);
            // The cross-localize box gets the one active image from the selection box as its
            // reference. When it is asked to cross-localize itself it receives null instead.
            _crosslocalizeControl.CrossLocalize(tiledimageBox == _crosslocalizeControl ? null : images);
        }

        #region Diastole Edit Panel Events

        /// <summary>
        /// Tears down the diastole box in the reverse order of the first drop, so a later drop
        /// creates it again and checks the dragged image again.
        /// </summary>
        private void OnDiastoleClearButtonClicked(object sender, EventArgs e)
        {
            if (_diastoleControl != null)
            {
                CommandProcessor.StudyForm_ResetCursor(null);
                EraseControlAnnotation(_diastoleControl);

                //-----Remove references to the image box and display sets-----
                _diastoleEditPanel.Controls.Remove(_diastoleControl);
                // These handler removals match the subscriptions made when the box was created.
                foreach (ImageDisplayControl e_control in _diastoleControl.HangingProtocol.Controls)
                {
                    e_control.MouseEnter -= OnEditControlMouseEnter;
                    e_control.MouseLeave -= OnEditControlMouseLeave;
                }

                // The document is detached and the display sets are removed before the box is
                // disposed.
                if (_diastoleControl.DataContext != null)
                {
                    _diastoleControl.DataContext.Document = null;
                }

                _diastoleControl.RemoveAllDisplaySetDocuments(false);
                _diastoleControl.DragOpEnded -= OnDiastoleDragOpEnded;
                _diastoleControl.Dispose();
                // After this, the drop handler treats the panel as empty, and the loop below
                // clears the diastole side of every subseries, so the report counts no diastole
                // volume until a new drop.
                _diastoleControl = null;

                //----Show the diastole labels-----
                _diastoleLabel1.Visible = true;
                _diastoleLabel2.Visible = true;

                //-----Set null all the image pairs-----
                foreach (ImagePair value in _diastoleSystolePair.Values)
                    value.Value2 = null;

                //-----Disable the buttons-----
                UpdateDiastoleButtons(false);
            }
        }

        private void OnDiastoleEraseButtonClicked(object sender, EventArgs e)
        {
            EraseControlAnnotation(_diastoleControl);
        }

        private void OnDiastoleEditPanelDragDrop(object sender, DragEventArgs e)
        {
            ImageDocumentViewModel draggedImage = null;

            // Only a DragDropData that wraps an ImageDocumentViewModel is accepted. Anything else
            // leaves draggedImage null and the drop is ignored.
            if (e.Data.GetDataPresent(typeof(DragDropData)) == true)
            {
                DragDropData dragDropData = e.Data.GetData(typeof(DragDropData)) as DragDropData;
                draggedImage = (dragDropData == null) ? null : dragDropData.GetData<ImageDocumentViewModel>();
            }

            if (draggedImage != null)
            {
                //-----Create the tiled image box control if we need to-----
                if (_diastoleControl == null)
                {
                    // The image must belong to one of the subseries in the selection box. This
                    // check runs only when the box is first created, and later drops into an
                    // existing box skip it.
                    if (!IsDraggedImageValid(draggedImage))
                        return;

                    // A single-tile layout, so the box shows one display set at a time and
                    // LoadEditControls switches between them.
                    var layoutDefinition = new ImageBoxDefinition();
                    layoutDefinition.TileDimensions = new Size(1, 1);
                    layoutDefinition.LayoutType = ImageBoxLayoutType.Single;

                    var viewModel = new ImageBoxDefinitionViewModel(layoutDefinition);
                    _diastoleControl = new TiledImageBox() { DataContext = viewModel };
                    _diastoleControl.ShowCaptionBar = false;
                    _diastoleControl.BorderStyle = ControlBorderStyle.None;
                    _diastoleControl.Dock = DockStyle.Fill;
                    _diastoleControl.AllowInternalChangesToLayoutSize = false;
                    _diastoleControl.DragOpEnded += OnDiastoleDragOpEnded;
                    _diastoleControl.Visible = true;

                    foreach (ImageDisplayControl control in _diastoleControl.HangingProtocol.Controls)
                    {
                        control.MouseEnter += OnEditControlMouseEnter;
                        control.MouseLeave += OnEditControlMouseLeave;
                    }

                    _diastoleLabel1.Visible = false;
                    _diastoleLabel2.Visible = false;
                    _diastoleEditPanel.Controls.Add(_diastoleControl);
                }

                //-----Attempt to clone the image into this imagebox-----
                try
                {
                    // Returns the dragged image plus, when it has a time sequence, each image in
                    // the other subseries with the same time sequence. Example: dropping the image
                    // at time 350 from one of 12 subseries adds up to 11 more copies.
                    List<ImageDocumentViewModel> corr = GetRelatedImageDocuments(draggedImage);

                    foreach (ImageDocumentViewModel corrImage in corr)
                    {
                        // Each related image gets its own one-image display set in the edit box,
                        // parented to the study of the subseries now selected.
                        DisplaySetDocumentViewModel dataset = new DisplaySetDocumentViewModel(GetCurrentDisplaysetDocument().Parent, "Diastole");
                        dataset.IsAggregate = false;
                        // The copy has its overlays cleared. Because this form is its view
                        // settings provider, every copy in both edit boxes shares the form's zoom.
                        ImageDocumentViewModel newImage = corrImage.Copy(null);
                        newImage.ImageView.OverlayViews.Clear();
                        dataset.AddImage(newImage);
                        newImage.ImageViewSettingsProvider = this;
                        _diastoleControl.AddDisplaySetDocument(dataset);
                        // Only the display set made from the dragged image itself is shown, and
                        // the rest wait until the trackbar selects their subseries.
                        if (draggedImage.Equals((DicomDocument)corrImage) && _diastoleControl.DataContext != null)
                        {
                            _diastoleControl.DataContext.Document = dataset;
                        }
                        // Records the copy against the subseries that holds the original image. If
                        // the selection box has no such subseries, the lookup gives null and the
                        // dictionary indexer throws, which the catch below logs.
                        _diastoleSystolePair[LookupDisplaySetFromImage(_selectionControl, corrImage)].Value2 = newImage;
                    }

                    //-----Enable the edit control buttons-----
                    UpdateDiastoleButtons(true);
                }
                catch (Exception ex)
                {
                    string msg = "Unknown error in MR Ejection Fraction-OnDiastoleEditPanelDragDrop()";
                    Meltavex.Instrumentation.Logging.Default.Error(msg, ex);

                    // Even after a partial failure, Clear stays usable so the half-filled box can
                    // be torn down.
                    _diastoleClearButton.Enabled = true;
                }
            }
        }

        private void OnDiastoleEditPanelDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(DragDropData)) == true)
            {
                DragDropData dragDropData  = e.Data.GetData(typeof(DragDropData)) as DragDropData;
                ImageDocumentViewModel draggedImage = (dragDropData == null) ? null : dragDropData.GetData<ImageDocumentViewModel>();

                if (draggedImage != null)
                {
                    // Copy is offered only for an image payload. This matches what the drop
                    // handler accepts.
                    e.Effect = DragDropEffects.Copy;
                    return;
                }
            }

            e.Effect = DragDropEffects.None;
        }

        private void OnEditControlMouseEnter(object sender, EventArgs e)
        {

        }

        private void OnEditControlMouseLeave(object sender, EventArgs e)
        {

        }

        #endregion Diastole Edit Panel Events

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Set on load and set back to DateTime.MinValue in OnClosed, so it covers the dialog's
            // lifetime.
            Annotation.StartDate = System.DateTime.Now;

            //-----Enable/Disable the buttons to start-----
            UpdateDiastoleButtons(false);
            // Both sides start disabled and are enabled once a drop succeeds.
            UpdateSystoleButtons(false);
        }

        #region Systole Edit Panel Events

        /// <summary>
        /// Mirrors the diastole clear: it removes and disposes the systole box, shows the
        /// placeholder labels again, nulls Value1 in every pair and disables the systole buttons.
        /// </summary>
        private void OnSystoleClearButtonClicked(object sender, EventArgs e)
        {
            if (_systoleControl != null)
            {
                CommandProcessor.StudyForm_ResetCursor(null);
                EraseControlAnnotation(_systoleControl);

                //-----Remove references to the image box and display sets-----
                _systoleEditPanel.Controls.Remove(_systoleControl);
                foreach (ImageDisplayControl e_control in _systoleControl.HangingProtocol.Controls)
                {
                    e_control.MouseEnter -= OnEditControlMouseEnter;
                    e_control.MouseLeave -= OnEditControlMouseLeave;
                }

                if (_systoleControl.DataContext != null)
                {
                    _systoleControl.DataContext.Document = null;
                }
                _systoleControl.RemoveAllDisplaySetDocuments(false);
                _systoleControl.DragOpEnded -= OnSystoleDragOpEnded;
                _systoleControl.Dispose();
                _systoleControl = null;

                //----Show the systole labels-----
                _systoleLabel1.Visible = true;
                _systoleLabel2.Visible = true;

                //-----Set null all the image pairs-----
                foreach (ImagePair value in _diastoleSystolePair.Values)
                    value.Value1 = null;

                //-----Disable the buttons-----
                UpdateSystoleButtons(false);
            }
        }

        private void OnSystoleEraseButtonClicked(object sender, EventArgs e)
        {
            EraseControlAnnotation(_systoleControl);
        }

        private void OnSystoleEditPanelDragDrop(object sender, DragEventArgs e)
        {
            ImageDocumentViewModel draggedImage = null;

            if (e.Data.GetDataPresent(typeof(DragDropData)) == true)
            {
                DragDropData dragDropData = e.Data.GetData(typeof(DragDropData)) as DragDropData;
                draggedImage = (dragDropData == null) ? null : dragDropData.GetData<ImageDocumentViewModel>();
            }

            if (draggedImage != null)
            {
                //-----Create the tiled image box control if we need to-----
                if (_systoleControl == null)
                {
                    // Same membership check as on the diastole side, applied only when the systole
                    // box is created.
                    if (!IsDraggedImageValid(draggedImage))
                        return;

                    var layoutDefinition = new ImageBoxDefinition();
                    layoutDefinition.TileDimensions = new Size(1, 1);
                    layoutDefinition.LayoutType = ImageBoxLayoutType.Single;

                    var viewModel = new ImageBoxDefinitionViewModel(layoutDefinition);
                    _systoleControl = new TiledImageBox() { DataContext = viewModel };
                    _systoleControl.ShowCaptionBar = false;
                    _systoleControl.BorderStyle = ControlBorderStyle.None;
                    _systoleControl.Dock = DockStyle.Fill;
                    _systoleControl.AllowInternalChangesToLayoutSize = false;
                    _systoleControl.DragOpEnded += OnSystoleDragOpEnded;
                    _systoleControl.Visible = true;

                    _systoleLabel1.Visible = false;
                    _systoleLabel2.Visible = false;
                    _systoleEditPanel.Controls.Add(_systoleControl);
                }

                //-----Attempt to clone the image into this imagebox-----
                try
                {
                    // Same fan-out as the diastole drop: one copy per subseries at the dragged
                    // image's time sequence, each stored as Value1 of its subseries' pair.
                    List<ImageDocumentViewModel> corr = GetRelatedImageDocuments(draggedImage);

                    foreach (ImageDocumentViewModel corrImage in corr)
                    {
                        DisplaySetDocumentViewModel dataset = new DisplaySetDocumentViewModel(GetCurrentDisplaysetDocument().Parent, "Systole");
                        dataset.IsAggregate = false;
                        ImageDocumentViewModel newImage = corrImage.Copy(null);
                        newImage.ImageView.OverlayViews.Clear();
                        dataset.AddImage(newImage);
                        newImage.ImageViewSettingsProvider = this;
                        _systoleControl.AddDisplaySetDocument(dataset);
                        if (draggedImage.Equals((DicomDocument)corrImage) && _systoleControl.DataContext != null)
                        {
                            _systoleControl.DataContext.Document = dataset;
                        }
                        // A copy whose original is not found in the selection box makes the
                        // indexer throw, and the error is logged by the catch below.
                        _diastoleSystolePair[LookupDisplaySetFromImage(_selectionControl, corrImage)].Value1 = newImage;
                    }

                    // Here the mouse handlers are added on every successful drop, after the
                    // display sets are added, rather than once when the box is created.
                    foreach (ImageDisplayControl control in _systoleControl.HangingProtocol.Controls)
                    {
                        control.MouseEnter += OnEditControlMouseEnter;
                        control.MouseLeave += OnEditControlMouseLeave;
                    }

                    //-----Enable the edit control buttons-----
                    UpdateSystoleButtons(true);
                }
                catch (Exception ex)
                {
                    string msg = "Unknown error in MR Ejection Fraction-OnSystoleEditPanelDragDrop()";
                    Meltavex.Instrumentation.Logging.Default.Error(msg, ex);

                    // Leaves Clear enabled after an error, so the box can still be reset.
                    _systoleClearButton.Enabled = true;
                }
            }
        }

        private void OnSystoleDragOpEnded(object sender, Libraries.DicomControls.DicomImageControl.DragOpEventArgs e)
        {
            // For a window/level drag the sender is the adjusted image. For an ejection-fraction
            // drag the sender is the annotation that was just drawn.
            switch ((ImageControl.ImageDragMode)e.Mode)
            {
                case ImageControl.ImageDragMode.WINDOW_LEVEL:
                    {
                        //-----Propagate W/L to all image boxes-----
                        ImageDocumentViewModel image = sender as ImageDocumentViewModel;
                        // Applies the same window and level to every subseries and to every copy
                        // in both edit boxes, so all views stay matched.
                        if (image != null)
                        {
                            foreach (DisplaySetDocumentViewModel document in _subseries)
                            {
                                document.SetWindowLevel(image, false, true);
                            }

                            if (_systoleControl != null)
                            {
                                foreach (DisplaySetDocumentViewModel document in _systoleControl.DisplaySetDocuments)
                                {
                                    document.SetWindowLevel(image, false, true);
                                }
                            }

                            if (_diastoleControl != null)
                            {
                                foreach (DisplaySetDocumentViewModel document in _diastoleControl.DisplaySetDocuments)
                                {
                                    document.SetWindowLevel(image, false, true);
                                }
                            }
                        }

                        break;
                    }
                case ImageControl.ImageDragMode.ANNOTATE_EJECTIONFRACTION:
                    {
                        //-----Get the E-fraction annotation-----
                        AnnotationEjectionFraction annotation = sender as AnnotationEjectionFraction;

                        //-----Unregister from the old annotation holder's threshold changes-----
                        if (_systoleAnnotationHolder != null)
                        {
                            // Unsubscribes first, so a replaced holder no longer triggers
                            // repaints.
                            _systoleAnnotationHolder.Annotation.ThresholdsChanged -= OnEjectionFractionThresholdChanged;
                        }

                        //-----Register for the annotation's threshold changes-----
                        if (annotation != (Annotation)null)
                        {
                            // The holder keeps the type chosen by the last mark button. Threshold
                            // changes on the annotation repaint both edit boxes.
                            _systoleAnnotationHolder = new EjectionFractionAnnotationHolder(annotation, _annotationType);
                            _systoleAnnotationHolder.Annotation.ThresholdsChanged += OnEjectionFractionThresholdChanged;
                            // The filter values are worked out as soon as the outline is finished.
                            annotation.CalculateFilterValues();
                            annotation.MinValue    = _systoleAnnotationHolder.Annotation.MinValue;
                            annotation.MiddleValue = _systoleAnnotationHolder.Annotation.MiddleValue;
                        }

                        break;
                    }
            }
        }

        private void OnDiastoleDragOpEnded(object sender, Libraries.DicomControls.DicomImageControl.DragOpEventArgs e)
        {
            // Same handling as on the systole side, but the holder it keeps is
            // _diastoleAnnotationHolder.
            switch ((ImageControl.ImageDragMode)e.Mode)
            {
                case ImageControl.ImageDragMode.WINDOW_LEVEL:
                    {
                        //-----Propagate W/L to all image boxes-----
                        ImageDocumentViewModel image = sender as ImageDocumentViewModel;
                        if (image != null)
                        {
                            foreach (DisplaySetDocumentViewModel document in _subseries)
                            {
                                document.SetWindowLevel(image, false, true);
                            }

                            if (_systoleControl != null)
                            {
                                foreach (DisplaySetDocumentViewModel document in _systoleControl.DisplaySetDocuments)
                                {
                                    document.SetWindowLevel(image, false, true);
                                }
                            }

                            if (_diastoleControl != null)
                            {
                                foreach (DisplaySetDocumentViewModel document in _diastoleControl.DisplaySetDocuments)
                                {
                                    document.SetWindowLevel(image, false, true);
                                }
                            }
                        }

                        break;
                    }
                case ImageControl.ImageDragMode.ANNOTATE_EJECTIONFRACTION:
                    {
                        //-----Get the E-fraction annotation-----
                        AnnotationEjectionFraction annotation = sender as AnnotationEjectionFraction;

                        //-----Unregister from the old annotation holder's threshold changes-----
                        if (_diastoleAnnotationHolder != null)
                        {
                            _diastoleAnnotationHolder.Annotation.ThresholdsChanged -= OnEjectionFractionThresholdChanged;
                        }

                        //-----Register for the annotation's threshold changes-----
                        if (annotation != (Annotation)null)
                        {
                            _diastoleAnnotationHolder = new EjectionFractionAnnotationHolder(annotation, _annotationType);
                            _diastoleAnnotationHolder.Annotation.ThresholdsChanged += OnEjectionFractionThresholdChanged;
                            annotation.CalculateFilterValues();
                            annotation.MinValue    = _diastoleAnnotationHolder.Annotation.MinValue;
                            annotation.MiddleValue = _diastoleAnnotationHolder.Annotation.MiddleValue;
                        }

                        break;
                    }
            }
        }

        private void OnSubseriesDragOpEnded(object sender, Libraries.DicomControls.DicomImageControl.DragOpEventArgs e)
        {
            // The selection box handles only window/level drags and spreads them to all subseries
            // and both edit boxes. Other drag modes are ignored.
            switch ((ImageControl.ImageDragMode)e.Mode)
            {
                case ImageControl.ImageDragMode.WINDOW_LEVEL:
                    {
                        //-----Propagate W/L to all image boxes-----
                        ImageDocumentViewModel image = sender as ImageDocumentViewModel;
                        if (image != null)
                        {
                            foreach (DisplaySetDocumentViewModel document in _subseries)
                            {
                                document.SetWindowLevel(image, false, true);
                            }

                            if (_systoleControl != null)
                            {
                                foreach (DisplaySetDocumentViewModel document in _systoleControl.DisplaySetDocuments)
                                {
                                    document.SetWindowLevel(image, false, true);
                                }
                            }

                            if (_diastoleControl != null)
                            {
                                foreach (DisplaySetDocumentViewModel document in _diastoleControl.DisplaySetDocuments)
                                {
                                    document.SetWindowLevel(image, false, true);
                                }
                            }
                        }

                        break;
                    }
            }
        }

        private void OnEjectionFractionThresholdChanged(object sender, EventArgs e)
        {
            // Both boxes are repainted, together with their children, whichever side changed.
            if (_diastoleControl != null)
            {
                _diastoleControl.Invalidate(true);
            }

            if (_systoleControl != null)
            {
                _systoleControl.Invalidate(true);
            }
        }

        private void OnSystoleEditPanelDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(DragDropData)) == true)
            {
                DragDropData dragDropData  = e.Data.GetData(typeof(DragDropData)) as DragDropData;
                ImageDocumentViewModel draggedImage = (dragDropData == null) ? null : dragDropData.GetData<ImageDocumentViewModel>();

                if (draggedImage != null)
                {
                    e.Effect = DragDropEffects.Copy;
                    return;
                }
            }

            e.Effect = DragDropEffects.None;
        }

        #endregion System Edit Panel Events

        #region Subseries Selection Events

        private void OnSubseriesTrackBarValueChanged(object sender, EventArgs e)
        {
            // The subseries trackbar fires this after both user and program changes.
            // SelectSubseries sets the same value again, which raises no new event.
            SelectSubseries((uint)_subseriesTrackBar.Value);
            CrossLocalize(_selectionControl);
        }

        #endregion Subseries Selection Events

        #region Dialog Buttons Events

        private void OnPreviewButtonClicked(object sender, EventArgs e)
        {
            CommandProcessor.StudyForm_ResetCursor(null);
            // The cursor is reset first, so an active annotation tool does not stay armed while
            // the preview is up.
            ShowPreviewForm();
        }

        /// <summary>
        /// Only the secondary-capture fallback produces a series. It is marked dirty and the form
        /// closes with OK so that the caller stores it through EjectionFractionSeries; the result
        /// is set after the report is made, since closing erases the outlines it is made from.
        /// </summary>
        private void OnOkBtnClicked(object sender, EventArgs e)
        {
            // If the HTML report opened, or no image was ever stored, this returns null. Nothing
            // is then set and the dialog stays open.
            ImageDicomFileDocumentViewModel imageDocument = GenerateReport();

            if (imageDocument != null)
            {
                _ejectionFractionSeries = new DisplaySetDocumentViewModel(_sourceSeries.Parent, new Meltavex.Libraries.Dicom.DicomFile(imageDocument.Model.DicomFile, RequiredTags.None, false, false), true);
                ImageDocumentViewModel image = new ImageDocumentViewModel(_ejectionFractionSeries, imageDocument, 0);
                _ejectionFractionSeries.AddImage(image);
                image.IsDirty = true;
                _ejectionFractionSeries.IsDirty = true;
                DialogResult = DialogResult.OK;
            }
        }

        #endregion Dialog Buttons Events

        #region Annotation Buttons Events

        /// <summary>
        /// Switches the shared tool manager to a red pen and brush and starts the ejection-fraction
        /// annotation tool with Muscle as the type.
        /// </summary>
        private void OnMarkSystoleMuscleBtnClick(object sender, EventArgs e)
        {
            _annotationType = EjectionFractionType.Muscle;
            App.Instance.MainForm.ToolManager.AnnotationPen = new Pen(Color.Red);
            App.Instance.MainForm.ToolManager.AnnotationBrush = new SolidBrush(Color.Red);
            CommandProcessor.StudyForm_EjectionFractionAnnotation(null);
        }

        /// <summary>
        /// Ends any outline in progress, removes every annotation on the systole copies and starts
        /// a new ventricle outline. Any earlier systole outline is lost.
        /// </summary>
        private void OnMarkSystoleVentricleBtnClick(object sender, EventArgs e)
        {
            if (_systoleControl != null)
            {
                _systoleControl.EndActiveAnnotation();
                _annotationType = EjectionFractionType.Ventricle;
                EraseControlAnnotation(_systoleControl);
                _systoleControl.Invalidate(true);
                CommandProcessor.StudyForm_EjectionFractionAnnotation(null);
            }
        }

        private void OnMarkDiastoleMuscleBtnClick(object sender, EventArgs e)
        {
            _annotationType = EjectionFractionType.Muscle;
            App.Instance.MainForm.ToolManager.AnnotationPen = new Pen(Color.Red);
            App.Instance.MainForm.ToolManager.AnnotationBrush = new SolidBrush(Color.Red);
            CommandProcessor.StudyForm_EjectionFractionAnnotation(null);
        }

        /// <summary>
        /// Diastole counterpart of the systole ventricle button. It does nothing until an image has
        /// been dropped on that side.
        /// </summary>
        private void OnMarkDiastoleVentricleBtnClick(object sender, EventArgs e)
        {
            if (_diastoleControl != null)
            {
                _diastoleControl.EndActiveAnnotation();
                _annotationType = EjectionFractionType.Ventricle;
                EraseControlAnnotation(_diastoleControl);
                _diastoleControl.Invalidate(true);
                CommandProcessor.StudyForm_EjectionFractionAnnotation(null);
            }
        }

        /// <summary>
        /// Calls UndoAnnotation on every image in every display set of the box, then ends any
        /// annotation still in progress. A null box or null document list is ignored.
        /// </summary>
        private void EraseControlAnnotation(TiledImageBox imageBox)
        {
            if (imageBox != null)
            {
                DisplaySetDocumentViewModel[] displaySets = imageBox.DisplaySetDocuments;

                if (displaySets != null)
                {
                    foreach (DisplaySetDocumentViewModel displayset in displaySets)
                    {
                        foreach (ImageDocumentViewModel image in displayset)
                            image.ImageView.UndoAnnotation();
                    }

                    imageBox.EndActiveAnnotation();
                }
            }
        }
        #endregion Annotation Buttons Events

        #endregion
        #region Helper Methods

        //-----This function display a preview form with our annotated CT images-----
        private void ShowPreviewForm()
        {
            try
            {
                // Disposes the previous preview before a new report is made, so only one preview
                // series exists at a time.
                CleanupResults();

                // When the HTML report succeeds this returns null, and the preview is then just
                // the HTML file opened by GenerateHTMLReport.
                ImageDicomFileDocumentViewModel imageDocument = GenerateReport();

                if (imageDocument != null)
                {
                    _newSeries = new DisplaySetDocumentViewModel(
                        _sourceSeries.Parent,
                        "Results");

                    _newImageDVM = new ImageDocumentViewModel(_newSeries, imageDocument, 0);
                    _newSeries.IsAggregate = false;
                    _newSeries.AddImage(_newImageDVM);

                    // The preview is modal and holds the one-image Results series. The flag below
                    // makes Dispose release it if no later preview does.
                    _previewForm = new FloatingSeriesForm(this, null, _prefProvider);
                    _previewForm.AllowInternalChangesToImageboxLayout = false;
                    _previewForm.DataContext.Document = _newSeries;
                    _shouldDisposeResults = true;
                    _previewForm.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                string msg = "Unknown error in MR Ejection Fraction-ShowPreviewForm()";
                Meltavex.Instrumentation.Logging.Default.Error(msg, ex);
            }
        }

        private ImageDicomFileDocumentViewModel GenerateReport()
        {
            // The dictionary becomes null only after Dispose, so the throw below is reached only
            // on a disposed form.
            if (_diastoleSystolePair != null)
            {
                //-----Variables to temporarily hold calculated values-----
                ImageDocumentViewModel firstImage = null;
                double diastoleVolume = 0.0;
                double systoleVolume = 0.0;
                double diastoleMuscleVolume = 0.0;
                double systoleMuscleVolume = 0.0;

                //-----Calculate the total volume of the annotations-----
                foreach (ImagePair imagePair in _diastoleSystolePair.Values)
                {
                    AnnotationEjectionFraction eFractionAnnotation = null;

                    //-----Calculate the sum of systolic volume-----
                    if (imagePair.Value1 != null)
                    {
                        // Every ejection-fraction annotation on the copy's frame adds to the
                        // totals. Ventricle and muscle points are counted separately, using that
                        // image's own voxel size.
                        foreach (Annotation annotation in imagePair.Value1.ImageView.DicomImage.AnnotationManager.GetAnnotations(imagePair.Value1.ImageView.DicomImage, imagePair.Value1.ImageView.OriginalFrameNumber))
                        {
                            eFractionAnnotation = annotation as AnnotationEjectionFraction;

                            if (eFractionAnnotation != (object)null)
                            {
                                systoleVolume += CalculateVolumeOfPoints(imagePair.Value1, eFractionAnnotation.VentriclePoints);
                                systoleMuscleVolume += CalculateVolumeOfPoints(imagePair.Value1, eFractionAnnotation.MusclePoints);
                            }
                        }

                        // The first stored image found, systole before diastole within a pair, is
                        // the template for the DICOM fallback. It depends on the order the
                        // dictionary enumerates.
                        if (firstImage == null)
                            firstImage = imagePair.Value1;
                    }

                    //-----Calculate the sum of diastolic volume-----
                    if (imagePair.Value2 != null)
                    {
                        foreach (Annotation annotation in imagePair.Value2.ImageView.DicomImage.AnnotationManager.GetAnnotations(imagePair.Value2.ImageView.DicomImage, imagePair.Value2.ImageView.OriginalFrameNumber))
                        {
                            eFractionAnnotation = annotation as AnnotationEjectionFraction;

                            if (eFractionAnnotation != (object)null)
                            {
                                diastoleVolume += CalculateVolumeOfPoints(imagePair.Value2, eFractionAnnotation.VentriclePoints);
                                diastoleMuscleVolume += CalculateVolumeOfPoints(imagePair.Value2, eFractionAnnotation.MusclePoints);
                            }
                        }

                        if (firstImage == null)
                            firstImage = imagePair.Value2;
                    }
                }

                //-----Save the info in a nice little container thingy-----
                EjectionResults results = new EjectionResults(systoleVolume, diastoleVolume, systoleMuscleVolume, diastoleMuscleVolume);

                //-----Generate the HTML report, or fall back to a DICOM image report-----
                try
                {
                    // Any exception while building the HTML report, such as a missing logo or
                    // template, leads to the DICOM image fallback instead.
                    GenerateHTMLReport(_sourceSeries, results);
                    return null;
                }
                catch (Exception )
                {
                    // Returns null when no pair has any image, so callers then show and store
                    // nothing.
                    return GenerateDicomImageReport(firstImage, results);
                }
            }
            else
            {
                // Thrown only when the form has been disposed, because the constructor always
                // creates the dictionary.
                throw new Exception("Missing diastolic or systolic images.");
            }
        }

        /// <summary>
        /// Clones the template image's meta data and data set, gives the copy new identifiers and
        /// turns it into a secondary capture. It then replaces the pixels with a 768×768 table of
        /// results. It returns null without a template image.
        /// </summary>
        private ImageDicomFileDocumentViewModel GenerateDicomImageReport(ImageDocumentViewModel sourceImage, EjectionResults ejectionResults)
        {
            if (sourceImage != null)
            {
                Meltavex.Common.DicomData.DicomFile newDicomFile = new Meltavex.Common.DicomData.DicomFile();
                newDicomFile.MetaData.BaseElementList = sourceImage.ImageView.DicomImage.Model.DicomFile.MetaData.BaseElementList.Clone();
                newDicomFile.DataSet = sourceImage.ImageView.DicomImage.Model.DicomFile.DataSet.Clone();

                SOPCommonModuleIOD sopcommonmoduleiod = new SOPCommonModuleIOD(newDicomFile.DataSet);
                // A new SOP instance UID is set on the cloned data set first. The view model then
                // overwrites it, and the series UID, with freshly generated values, so the report
                // never shares identifiers with its source.
                sopcommonmoduleiod.SOPInstanceUID = Uid.Generate(Meltavex.Common.DicomData.DicomData.ImplementationRoot);

                ImageDicomFileDocumentViewModel imageDoc = new ImageDicomFileDocumentViewModel(new ImageDicomFileDocument(newDicomFile));
                imageDoc.SetString(ImageDicomFileDocumentViewModel.Tag.SERIES_INSTANCE_UID, DicomDataset.GenerateUID());
                imageDoc.SetString(ImageDicomFileDocumentViewModel.Tag.SOP_INSTANCE_UID, DicomDataset.GenerateUID());
                imageDoc.SetInteger(ImageDicomFileDocumentViewModel.Tag.INSTANCE_NUMBER, 1);
                // Marks the copy as secondary capture with modality SC. The removals below drop
                // cine, frame-timing and mask attributes that describe the source's frames, not a
                // single drawn image.
                imageDoc.SetString(ImageDicomFileDocumentViewModel.Tag.SOP_CLASS_UID, (string)(Uid)WellKnownASNs.SecondaryCaptureImageStorage);
                imageDoc.SetString(ImageDicomFileDocumentViewModel.Tag.MODALITY, Modality.SC.ToString());
                imageDoc.Remove(ImageDicomFileDocumentViewModel.Tag.RECOMMENDED_DISPLAY_FRAME_RATE);
                imageDoc.Remove(ImageDicomFileDocumentViewModel.Tag.START_TRIM);
                imageDoc.Remove(ImageDicomFileDocumentViewModel.Tag.STOP_TRIM);
                imageDoc.Remove(ImageDicomFileDocumentViewModel.Tag.CINE_RATE);
                imageDoc.Remove(ImageDicomFileDocumentViewModel.Tag.FRAME_TIME);
                imageDoc.Remove(ImageDicomFileDocumentViewModel.Tag.FRAME_TIME_VECTOR);
                imageDoc.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_SUBTRACTION_SEQUENCE);
                imageDoc.Remove(ImageDicomFileDocumentViewModel.Tag.RECOMMENDED_VIEWING_MODE);
                imageDoc.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_OPERATION);
                imageDoc.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_FRAME_NUMBERS);
                imageDoc.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_SUB_PIXEL_SHIFT);

                //-----Add on the dialog's info to the dicom image's series description-----
                string stringBuilder = imageDoc.GetString(ImageDicomFileDocumentViewModel.Tag.SERIES_DESCRIPTION);
                // Appends a resource suffix to the source's series description. A null description
                // just becomes the suffix alone.
                imageDoc.SetString(ImageDicomFileDocumentViewModel.Tag.SERIES_DESCRIPTION, stringBuilder += Strings.QLVAForm0006);

                // A 24-bit square bitmap. The fonts, brushes and pen are all released before the
                // bitmap is written into the DICOM file.
                using (System.Drawing.Bitmap resultsBitmap = new Bitmap(RESULTS_IMAGE_WIDTH, RESULTS_IMAGE_WIDTH, PixelFormat.Format24bppRgb))
                {
                    using (Brush blackBrush = new SolidBrush(Color.Black))
                    {
                        using (Brush whiteBrush = new SolidBrush(Color.White))
                        {
                            using (Pen whitePen = new Pen(whiteBrush, 2))
                            {
                                using (Font smallFont = new Font("Arial", 20))
                                {
                                    using (Font largeFont = new Font("Arial", 26, FontStyle.Underline))
                                    {
                                        //-----Draw the stuff on the bitmap-----
                                        using (Graphics g = Graphics.FromImage(resultsBitmap))
                                        {
                                            g.FillRectangle(blackBrush, 0, 0, RESULTS_IMAGE_WIDTH, RESULTS_IMAGE_WIDTH);

                                            //-----Draw the title-----
                                            stringBuilder = Strings.R_QLVAForm0011;
                                            SizeF titleSize = g.MeasureString(stringBuilder, largeFont);
                                            // Centred horizontally: for a 300-pixel-wide title, x
                                            // = 384 − 150 = 234, with a fixed top of 125.
                                            PointF titlePoint = new PointF((RESULTS_IMAGE_WIDTH / 2) - (titleSize.Width / 2), 125);
                                            g.DrawString(stringBuilder, largeFont, whiteBrush, titlePoint);

                                            //-----Draw the table-----
                                            Int32 tableLeft  = 64;
                                            Int32 tableRight = tableLeft + TABLE_WIDTH;
                                            Int32 tableTop   = TABLE_TOP;
                                            // With the constants this is 225 + 6 × 60 = 585.
                                            // Verticals are drawn at x = 64, 512 and 704.
                                            Int32 tableBottom = tableTop + (ROW_HEIGHT * NUM_ROWS);         //-----Draw the vertical lines----
                                            g.DrawLine(whitePen, tableLeft, tableTop, tableLeft, tableBottom);
                                            g.DrawLine(whitePen, tableLeft + LABEL_COLUMN_WIDTH, tableTop, tableLeft + LABEL_COLUMN_WIDTH, tableBottom);
                                            g.DrawLine(whitePen, tableRight, tableTop, tableRight, tableBottom);

                                            //-----Draw the horizontal lines-----
                                            g.DrawLine(whitePen, tableLeft, tableTop, tableRight, tableTop);
                                            // The top edge is drawn above, and this loop adds the
                                            // six row bottoms at 285, 345 … 585, giving seven
                                            // horizontal lines.
                                            Int32 rowIndex = 0;
                                            Int32 rowLine  = tableTop + ROW_HEIGHT;
                                            while (rowIndex < NUM_ROWS)
                                            {
                                                g.DrawLine(whitePen, tableLeft, rowLine, tableRight, rowLine);
                                                rowIndex += 1;
                                                rowLine  += ROW_HEIGHT;
                                            }

                                            //-----Draw the volumes-----
                                            Rectangle rect = new Rectangle(tableLeft + LABEL_COLUMN_WIDTH, tableTop, (TABLE_WIDTH - LABEL_COLUMN_WIDTH), ROW_HEIGHT);
                                            // Values fill the 192-pixel right column, one per row
                                            // from the top: diastolic, systolic, stroke volume,
                                            // percentage fraction, diastolic muscle and systolic
                                            // muscle.
                                            DrawTextCentered(g, smallFont, whiteBrush, ejectionResults.DiastolicVolume.ToString("F3"), rect);
                                            rect.Y += ROW_HEIGHT; //next row
                                            DrawTextCentered(g, smallFont, whiteBrush, ejectionResults.SystolicVolume.ToString("F3"), rect);
                                            rect.Y += ROW_HEIGHT; //next row
                                            DrawTextCentered(g, smallFont, whiteBrush, ejectionResults.StrokeVolume.ToString("F3"), rect);
                                            rect.Y += ROW_HEIGHT; //next row
                                            DrawTextCentered(g, smallFont, whiteBrush, string.Format(Strings.QLVAForm0002, (ejectionResults.EjectionFraction * 100).ToString(Strings.QLVAForm0005)), rect);
                                            rect.Y += ROW_HEIGHT; //next row
                                            DrawTextCentered(g, smallFont, whiteBrush, ejectionResults.DiastolicMuscleVolume.ToString("F3"), rect);
                                            // Equal to 225 + 5 × 60 = 525, which is the sixth row,
                                            // the same as one more step would give.
                                            rect.Y = tableBottom - ROW_HEIGHT;  //last row
                                            DrawTextCentered(g, smallFont, whiteBrush, ejectionResults.SystolicMuscleVolume.ToString("F3"), rect);

                                            //-----Draw the row headers-----
                                            stringBuilder = Strings.R_QLVAForm0012;
                                            SizeF rowSize = g.MeasureString(stringBuilder, smallFont);

                                            Int32 rowHeaderX = tableLeft + 40;
                                            // The first header is centred in row one by the
                                            // measured height of its string. The rest step down by
                                            // ROW_HEIGHT from that offset, 40 pixels in from the
                                            // left edge.
                                            Int32 rowHeaderY = (Int32)(tableTop + (ROW_HEIGHT/2) - (rowSize.Height/2));
                                            g.DrawString(stringBuilder, smallFont, whiteBrush, rowHeaderX, rowHeaderY);

                                            stringBuilder = Strings.R_QLVAForm0013;
                                            rowHeaderY += ROW_HEIGHT;
                                            g.DrawString(stringBuilder, smallFont, whiteBrush, rowHeaderX, rowHeaderY);

                                            stringBuilder = Strings.R_QLVAForm0014;
                                            rowHeaderY += ROW_HEIGHT;
                                            g.DrawString(stringBuilder, smallFont, whiteBrush, rowHeaderX, rowHeaderY);

                                            stringBuilder = Strings.R_QLVAForm0015;
                                            rowHeaderY += ROW_HEIGHT;
                                            g.DrawString(stringBuilder, smallFont, whiteBrush, rowHeaderX, rowHeaderY);

                                            stringBuilder = "Diastolic Muscle Volume";
                                            rowHeaderY += ROW_HEIGHT;
                                            g.DrawString(stringBuilder, smallFont, whiteBrush, rowHeaderX, rowHeaderY);

                                            stringBuilder = "Systolic Muscle Volume";
                                            rowHeaderY += ROW_HEIGHT;
                                            g.DrawString(stringBuilder, smallFont, whiteBrush, rowHeaderX, rowHeaderY);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //-----Save this off to the surrogate image-----
                    imageDoc.SetDicomFromBitmap(0, resultsBitmap, true);
                }

                return imageDoc;
            }

            // Reached only when there is no template image, and GenerateReport passes this null
            // on.
            return null;
        }

        private void GenerateHTMLReport(DisplaySetDocumentViewModel source, EjectionResults ejectionResults)
        {
            // A null source returns quietly, which GenerateReport treats as success and so makes
            // no fallback image.
            if(source == null)
                return;

            StudyDocumentViewModel study = source.Parent;

            //-----Get the site logo-----
            ISiteData data = study.Model.DocumentData.Datasource.GetMeltavexServiceInterface<ISiteData>();
            // The logo is fetched for the current UI culture and written next to the executable,
            // named after the enum value plus .jpg, overwriting any earlier copy. A null download
            // throws, which makes GenerateReport fall back.
            byte[] siteLogo = data.GetSiteFile(FileType.SiteLogo, Thread.CurrentThread.CurrentUICulture);
            if (siteLogo == null)
            {
                throw new ApplicationException("Unable to download site logo. Details are available in the server event log.");
            }
            File.WriteAllBytes(Path.Combine(Application.StartupPath, string.Format("{0}{1}", FileType.SiteLogo, ".jpg")), siteLogo);

            //-----Get the site template-----
            byte[] file = data.GetSiteFile(FileType.EjectionFractionReportTemplate, Thread.CurrentThread.CurrentUICulture);
            // A missing template also throws ApplicationException, so the DICOM fallback is used
            // instead.
            if (file == null)
            {
                throw new ApplicationException("Unable to download a report template. Details are available in the server event log.");
            }
            else
            {
                StringBuilder rawDoc;
               
                using (MemoryStream stream = new MemoryStream(file))
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(stream))
                    {
                        String rawText = sr.ReadToEnd();
                        // The template is read with StreamReader's default encoding detection, and
                        // twice its length is reserved as capacity.
                        rawDoc = new StringBuilder(rawText, rawText.Length * 2);
                    }
                }

                // Each placeholder is an HTML comment in the template. Patient and study text is
                // HTML-encoded before it goes in, and every occurrence of a placeholder is
                // replaced.
                rawDoc.Replace("<!--Facility-->", System.Net.WebUtility.HtmlEncode(study.Model.DocumentData.FacilityName));
                rawDoc.Replace("<!--PatientName-->", System.Net.WebUtility.HtmlEncode(string.Format("{0} {1}", study.Model.DocumentData.Patient.FirstName, study.Model.DocumentData.Patient.LastName)));
                rawDoc.Replace("<!--PatientID-->", System.Net.WebUtility.HtmlEncode(string.Format("{0} ({1})", study.Model.DocumentData.Patient.ID, study.Model.DocumentData.Patient.PatientGroup)));
                rawDoc.Replace("<!--Gender-->", System.Net.WebUtility.HtmlEncode(study.Model.DocumentData.Patient.Gender.ToString()));
                rawDoc.Replace("<!--ProcedureDate-->", System.Net.WebUtility.HtmlEncode(study.DateString));
                rawDoc.Replace("<!--DOB-->", System.Net.WebUtility.HtmlEncode(study.Model.DocumentData.Patient.DateOfBirth.ToShortDateString()));
                rawDoc.Replace("<!--Accession-->", System.Net.WebUtility.HtmlEncode(study.Model.DocumentData.AccessionNumber));
                // Age is the whole number of years, worked out from the date of birth to now.
                rawDoc.Replace("<!--Age-->", Convert.ToInt32(Math.Floor((DateTime.Now - study.Model.DocumentData.Patient.DateOfBirth).TotalDays / 365.4)).ToString());
                rawDoc.Replace("<!--ReferringPhysician-->", System.Net.WebUtility.HtmlEncode(study.Model.DocumentData.ReferringPhysician.ToFirstNameLastNameString()));
                
                // Volumes use three decimals. The fraction is multiplied by 100 and formatted with
                // the resource strings, as in the DICOM table.
                rawDoc.Replace("<!--EndDiastolicVolume-->", ejectionResults.DiastolicVolume.ToString("F3"));
                rawDoc.Replace("<!--EndSystolicVolume-->", ejectionResults.SystolicVolume.ToString("F3"));
                rawDoc.Replace("<!--StrokeVolume-->", ejectionResults.StrokeVolume.ToString("F3"));
                rawDoc.Replace("<!--EjectionFraction-->", string.Format(Strings.QLVAForm0002, (ejectionResults.EjectionFraction * 100).ToString(Strings.QLVAForm0005)));
                rawDoc.Replace("<!--DiastolicMuscleVolume-->", ejectionResults.DiastolicMuscleVolume.ToString("F3"));
                rawDoc.Replace("<!--SystolicMuscleVolume-->", ejectionResults.SystolicMuscleVolume.ToString("F3"));

                // Writes the report next to the executable, overwriting the last one, and opens it
                // with the shell's handler for .htm files.
                string htmlFile = Path.Combine(Application.StartupPath, "EjectionFractionReport.htm");
                File.WriteAllText(htmlFile, rawDoc.ToString());
                Process.Start(htmlFile);
            }
        }

        private DisplaySetDocumentViewModel GetCurrentDisplaysetDocument()
        {
            // Indexes _subseries directly by the trackbar value, which
            // InitializeDisplaysetDocument limits to 0 … Count − 1.
            return _subseries[_subseriesTrackBar.Value];
        }

        private List<ImageDocumentViewModel> GetRelatedImageDocuments(ImageDocumentViewModel document)
        {
            List<ImageDocumentViewModel> docList = new List<ImageDocumentViewModel>();
            docList.Add(document);

            // Without a time sequence only the dragged image is returned, so just one subseries
            // gets a copy.
            if (document.ImageView.DicomImage.HasTimeSequence)
            {
                Single thisTimeSequence = document.ImageView.DicomImage.TimeSequence;

                foreach (DisplaySetDocumentViewModel dataset in _subseries)
                {
                    // Skips the subseries the trackbar now shows, not necessarily the one the
                    // dragged image came from. The exact float comparison below matches only
                    // identical time values.
                    if (dataset != GetCurrentDisplaysetDocument())
                    {
                        foreach (ImageDocumentViewModel image in dataset)
                        {
                            if ((image.ImageView.DicomImage.HasTimeSequence == true) && (image.ImageView.DicomImage.TimeSequence == thisTimeSequence))
                            {
                                docList.Add(image);
                            }
                        }
                    }
                }
            }

            return docList;
        }

        /// <summary>
        /// Groups the images by patient position vector. If every image has its own position (30
        /// images, 30 positions), the original document is returned as the only subseries.
        /// Otherwise one subseries is returned per position, for example 20 positions × 25 phases
        /// gives 20 subseries of 25 images.
        /// </summary>
        private List<DisplaySetDocumentViewModel> GetSubSeries(DisplaySetDocumentViewModel document)
        {
            Dictionary<Vector3D, DisplaySetDocumentViewModel> subserieHash = new Dictionary<Vector3D, DisplaySetDocumentViewModel>();
            Uid seriesUID = document.InstanceUID;

            foreach (ImageDocumentViewModel image in document)
            {
                // Throws as soon as any image has a parent series UID different from the
                // document's.
                if (image.Parent.InstanceUID != seriesUID)
                    throw new InvalidOperationException("All files within DisplaySetDocument must be from the same series.");

                if (image.ImageView != null && image.ImageView.DicomImage != null)
                {
                    Vector3D patientOrientation = image.ImageView.DicomImage.PatientPosition;

                    // Images with no view, no DICOM image or no position are left out of every
                    // subseries.
                    if (patientOrientation != (Vector3D)null)
                    {
                        // New subseries get the source's zoom and their own window/level
                        // calculation, so each can be levelled separately.
                        if (!subserieHash.ContainsKey(patientOrientation))
                        {
                            subserieHash[patientOrientation] = new DisplaySetDocumentViewModel(document.Parent, "Subseries");
                            subserieHash[patientOrientation].SetShouldCalculateWindowLevelWithoutController(true);
                            subserieHash[patientOrientation].IsAggregate = false;
                            subserieHash[patientOrientation].Zoom = document.Zoom;
                        }

                        subserieHash[patientOrientation].AddImage(image);
                    }
                }
            }

            List<DisplaySetDocumentViewModel> subseries = new List<DisplaySetDocumentViewModel>();

            // The returned order follows the dictionary's enumeration, which becomes the trackbar
            // order.
            if (subserieHash.Count == document.ImageCount)
            {
                subseries.Add(document);
            }
            else
            {
                foreach (DisplaySetDocumentViewModel subserie in subserieHash.Values)
                {
                    subseries.Add(subserie);
                }
            }

            return subseries;
        }

        private void InitializeCrosslocalizeControl()
        {
            _crosslocalizeLayoutDefinition = new ImageBoxDefinition();
            _crosslocalizeLayoutDefinition.LayoutType = ImageBoxLayoutType.Single;
            _crosslocalizeLayoutDefinition.TileDimensions = new Size(1, 1);

            var viewModel = new ImageBoxDefinitionViewModel(_crosslocalizeLayoutDefinition);
            _crosslocalizeControl = new TiledImageBox() { DataContext = viewModel };
            _crosslocalizeControl.Dock = DockStyle.Fill;
            _crosslocalizeControl.ShowMaximizeButton = false;
            _crosslocalizeControl.ShowCloseButton = false;
            _crosslocalizeControl.AllowInternalChangesToLayoutSize = false;
            _crosslocalizeControl.BorderStyle = ControlBorderStyle.None;
            // Scrolling inside this box also redraws the reference lines, just as the trackbar
            // does.
            _crosslocalizeControl.ImagesScrolled += OnCrossLocalizeImageBoxImagesScrolled;
            _crosslocalizeControl.Visible = true;

            _crosslocalizeTrackBar = new Meltavex.Libraries.WindowsControls.NovaTrackBar();
            _crosslocalizeTrackBar.Dock = DockStyle.Right;
            _crosslocalizeTrackBar.Orientation = Orientation.Vertical;
            // A large change of 1 makes clicks on the bar step one series at a time, like the
            // mouse wheel.
            _crosslocalizeTrackBar.LargeChange = 1;
            _crosslocalizeTrackBar.ValueChanged += OnCrosslocalizeTrackBarValueChanged;

            _crossLocalizePanel.Controls.Add(_crosslocalizeControl);
            _crossLocalizePanel.Controls.Add(_crosslocalizeTrackBar);
        }
        /// <summary>
        /// Must run after InitializeSelectionControl, and while _diastoleSystolePair is empty,
        /// because it adds every subseries to both.
        /// </summary>
        private void InitializeDisplaysetDocument(DisplaySetDocumentViewModel displaySet)
        {
            _subseries = GetSubSeries(displaySet);

            //-----Initialize the subseries list box and the subseries storage structure-----
            foreach (DisplaySetDocumentViewModel subserieDocument in _subseries)
            {
                _selectionControl.AddDisplaySetDocument(subserieDocument);
                // Each subseries starts with an empty pair, so every later lookup by subseries
                // finds an entry.
                _diastoleSystolePair[subserieDocument] = new ImagePair();
            }

            _subseriesTrackBar.Minimum = 0;
            // With 20 subseries the range is 0 … 19. A single subseries hides the bar, and the
            // mouse wheel then has nothing to step.
            _subseriesTrackBar.Maximum = _subseries.Count - 1;

            //-----Hide the track bar if we only have one file to edit-----
            if (_subseries.Count == 1)
            {
                _subseriesTrackBar.Hide();
            }
            else
            {
                // Starts in the middle: 19 / 2 = 9 in integer division. Setting the value fires
                // ValueChanged, which already selects that subseries.
                Int32 middle = _subseriesTrackBar.Maximum / 2;
                _subseriesTrackBar.Value = middle;
            }
        }

        /// <summary>
        /// The selection box shows one subseries at a time and has a caption button for choosing
        /// the layout. Window/level drags in it spread to every view.
        /// </summary>
        private void InitializeSelectionControl()
        {
            //-----Create the subseries image label-----
            _selectionLayoutDefinition = new ImageBoxDefinition();
            _selectionLayoutDefinition.LayoutType = ImageBoxLayoutType.Single;
            _selectionLayoutDefinition.TileDimensions = new Size(1, 1);

            var viewModel = new ImageBoxDefinitionViewModel(_selectionLayoutDefinition);
            _selectionControl = new TiledImageBox() { DataContext = viewModel };
            _selectionControl.Dock = DockStyle.Fill;
            _selectionControl.ShowMaximizeButton = false;
            _selectionControl.ShowCloseButton = false;
            _selectionControl.AllowInternalChangesToLayoutSize = false;
            _selectionControl.BorderStyle = ControlBorderStyle.None;
            _selectionControl.CaptionBarAddUserButton(Strings.R_StudyDisplayPanel0012, Bitmaps.GetBitmap("ChooseImageLayoutButton14.png"), Bitmaps.GetBitmap("ChooseImageLayoutButtonDisabled14.png"), "Choose image layout", OnSelectLayoutClicked);
            _selectionControl.DragOpEnded += OnSubseriesDragOpEnded;
            _selectionControl.Visible = true;

            _subseriesTrackBar = new Meltavex.Libraries.WindowsControls.NovaTrackBar();
            _subseriesTrackBar.Dock = DockStyle.Right;
            _subseriesTrackBar.Orientation = Orientation.Vertical;
            _subseriesTrackBar.LargeChange = 1;
            _subseriesTrackBar.ValueChanged += OnSubseriesTrackBarValueChanged;

            _selectionPanel.Controls.Add(_selectionControl);
            _selectionPanel.Controls.Add(_subseriesTrackBar);
        }

        /// <summary>
        /// Loads a copy of every other series in the study, each with its own window and level,
        /// into the cross-localize box. The first of them is shown.
        /// </summary>
        private void LoadCrosslocalizeControl(DisplaySetDocumentViewModel sourceSeries)
        {
            StudyDocumentViewModel study = sourceSeries.Parent;
            DisplaySetDocumentViewModel document = null;

            foreach (DisplaySetDocumentViewModel dataset in study)
            {
                // The source series itself is skipped, so the box lists only the other series.
                if(sourceSeries != dataset)
                {
                    DisplaySetDocumentViewModel doc = new DisplaySetDocumentViewModel(dataset);
                    doc.SetImageWindowLevel(dataset.Window, dataset.Level, false, false);
                    if (document == null)
                        document = doc;

                    _crosslocalizeControl.AddDisplaySetDocument(doc);
                }
            }
            
            if(_crosslocalizeControl.DataContext != null)
            {
                _crosslocalizeControl.DataContext.Document = document;
            }           

            _crosslocalizeTrackBar.Minimum = 0;
            // With no other series the maximum becomes −1. The bar is hidden only when exactly one
            // series is loaded.
            _crosslocalizeTrackBar.Maximum = _crosslocalizeControl.DisplaySetDocuments.Length - 1;

            //-----Hide the track bar if we only have one file to edit-----
            if (_crosslocalizeControl.DisplaySetDocuments.Length == 1)
            {
                _crosslocalizeTrackBar.Hide();
            }

            // Draws the first reference lines, using whatever subseries the selection box is
            // showing at this point.
            CrossLocalize(_selectionControl);
        }

        /// <summary>
        /// Switches each existing edit box to the display set holding the copy stored for the given
        /// subseries. A side with no stored copy gets a null lookup and shows no document.
        /// </summary>
        private void LoadEditControls(UInt32 index)
        {
            ImagePair images = _diastoleSystolePair[_subseries[(Int32)index]];

            if (_systoleControl != null)
            {
                _systoleControl.EndActiveAnnotation();
                if (_systoleControl.DataContext != null)
                {
                    // Any outline in progress is ended before the shown document changes.
                    _systoleControl.DataContext.Document = LookupDisplaySetFromImage(_systoleControl, images.Value1);
                }
            }
            // Holders are cleared on both sides, even if a box does not exist. A new holder is
            // made only when the next outline drag ends.
            _systoleAnnotationHolder = null;

            if (_diastoleControl != null)
            {
                _diastoleControl.EndActiveAnnotation();
                if (_diastoleControl.DataContext != null)
                {
                    _diastoleControl.DataContext.Document = LookupDisplaySetFromImage(_diastoleControl, images.Value2);
                }
            }
            _diastoleAnnotationHolder = null;
        }

        /// <summary>
        /// Returns the first display set in the box containing an image equal to the given one, or
        /// null if the box is null or holds no such image.
        /// </summary>
        private DisplaySetDocumentViewModel LookupDisplaySetFromImage(TiledImageBox control, ImageDocumentViewModel document)
        {
            DisplaySetDocumentViewModel result = null;
            if (control != null)
            {
                foreach (DisplaySetDocumentViewModel displaySet in control.DisplaySetDocuments)
                {
                    bool foundit = false;
                    foreach (ImageDocumentViewModel cvsImage in displaySet)
                    {
                        // Compares through DicomDocument equality, so a copied image can match its
                        // original across different boxes.
                        if (cvsImage.Equals((DicomDocument)document))
                        {
                            result = displaySet;
                            foundit = true;
                            break;
                        }
                    }
                    if (foundit)
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Shows the subseries at the index in the selection box, moves the trackbar to it and
        /// makes the edit boxes follow.
        /// </summary>
        private void SelectSubseries(UInt32 index)
        {
            if (_selectionControl.DataContext != null)
            {
                _selectionControl.DataContext.Document = _subseries[(Int32)index];
            }
            // If the value is already set, no new ValueChanged event follows, so this does not
            // recurse through the trackbar handler.
            _subseriesTrackBar.Value = (Int32)index;
            LoadEditControls(index);
        }

        #endregion Helper Methods

        #region Properties
        /// <summary>
        /// Shared zoom for every edit copy, because each copy uses this form as its view settings
        /// provider. It stays empty until SetZoom is first called.
        /// </summary>
        private ZoomProperties? Zoom { get; set; }

        /// <summary>
        /// Enables or disables the diastole Clear, Erase and mark-ventricle buttons together. A
        /// failed drop later re-enables only Clear.
        /// </summary>
        private void UpdateDiastoleButtons(Boolean shouldEnable)
        {
            _diastoleClearButton.Enabled   = shouldEnable;
            _diastoleEraseButton.Enabled   = shouldEnable;
            _markDiastoleVentricleBtn.Enabled = shouldEnable;
        }

        private void UpdateSystoleButtons(Boolean shouldEnable)
        {
            _systoleClearButton.Enabled   = shouldEnable;
            _systoleEraseButton.Enabled   = shouldEnable;
            _markSystoleVentricleBtn.Enabled = shouldEnable;
        }

        /// <summary>
        /// True only when the image is found in one of the selection box's subseries.
        /// </summary>
        private Boolean IsDraggedImageValid(ImageDocumentViewModel dicomImage)
        {
            Boolean isValid = true;

            if (LookupDisplaySetFromImage(_selectionControl, dicomImage) == null)
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Null unless OK produced the DICOM report series, which is marked dirty so the caller
        /// will store it.
        /// </summary>
        public DisplaySetDocumentViewModel EjectionFractionSeries
        {
            get { return _ejectionFractionSeries; }
        }

        #endregion Properties

        private void OnSelectLayoutClicked(object sender, EventArgs e)
        {
            // The caption button sits two levels below its image box control. The command is sent
            // to that control by reference.
            ImageBoxControl imageBoxControl = ((Control)sender).Parent.Parent as ImageBoxControl;
            ImageBoxCommand command = new ImageBoxCommand(1u, null);
            imageBoxControl.PerformOperation(ref command);
        }

        /// <summary>
        /// Disposes the display sets held by each image box, then the box itself. The preview is
        /// cleaned up only if one was created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                //-----Free our datastructures-----
                if (_diastoleSystolePair != null)
                {
                    _diastoleSystolePair.Clear();
                    _diastoleSystolePair = null;
                }

                if (_subseries != null)
                {
                    _subseries = null;
                }
                
                //-----Dispose of our UI elements-----
                if (_selectionControl != null)
                {
                    // The selection box's display sets are the subseries themselves, so disposing
                    // them here also ends the subseries that _subseries referred to.
                    DisposeSubSeries(_selectionControl);
                    _selectionControl.Dispose();
                    _selectionControl = null;
                }

                if (_crosslocalizeControl != null)
                {
                    DisposeSubSeries(_crosslocalizeControl);
                    _crosslocalizeControl.Dispose();
                    _crosslocalizeControl = null;
                }

                if (_systoleControl != null)
                {
                    DisposeSubSeries(_systoleControl);
                    _systoleControl.Dispose();
                    _systoleControl = null;
                }

                if (_diastoleControl != null)
                {
                    DisposeSubSeries(_diastoleControl);
                    _diastoleControl.Dispose();
                    _diastoleControl = null;
                }

                if (_shouldDisposeResults)
                {
                    CleanupResults();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes every non-null display set in the box's list. An empty or null list is skipped.
        /// </summary>
        private void DisposeSubSeries(TiledImageBox imageBox)
        {
            DisplaySetDocumentViewModel[] dispSetArray = imageBox.DisplaySetDocuments;

            if (dispSetArray != null && dispSetArray.Length > 0)
            {
                for (int i = 0; i < dispSetArray.Length; ++i)
                {
                    if (dispSetArray[i] != null)
                    {
                        dispSetArray[i].Dispose();
                        dispSetArray[i] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the preview series and form, if any, and clears the fields so a second call
        /// does nothing.
        /// </summary>
        private void CleanupResults()
        {
            if (_newSeries != null)
            {
                _newSeries.Dispose();
                _newSeries = null;
                _newImageDVM = null;
            }

            if (_previewForm != null)
            {
                _previewForm.Dispose();
                _previewForm = null;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the splitter layout: cross-localize and selection on the left, systole and
        /// diastole edit panels on the right, with both edit panels accepting drops. Only the
        /// preview, OK and the two ventricle buttons get click handlers here, and Cancel closes the
        /// form with DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MREjectionFractionForm));
            this._controlPanel = new System.Windows.Forms.Panel();
            this._previewBtn = new System.Windows.Forms.Button();
            this._okBtn = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._leftRightSplitter = new System.Windows.Forms.SplitContainer();
            this._selectionSplitter = new System.Windows.Forms.SplitContainer();
            this._crossLocalizePanel = new System.Windows.Forms.Panel();
            this._selectionPanel = new System.Windows.Forms.Panel();
            this._editSplitter = new System.Windows.Forms.SplitContainer();
            this._systoleEditPanel = new System.Windows.Forms.Panel();
            this._systoleLabel1 = new System.Windows.Forms.Label();
            this._systoleLabel2 = new System.Windows.Forms.Label();
            this._systoleControlPanel = new System.Windows.Forms.Panel();
            this._markSystoleVentricleBtn = new System.Windows.Forms.Button();
            this._systoleEraseButton = new System.Windows.Forms.Button();
            this._systoleClearButton = new System.Windows.Forms.Button();
            this._diastoleEditPanel = new System.Windows.Forms.Panel();
            this._diastoleLabel1 = new System.Windows.Forms.Label();
            this._diastoleLabel2 = new System.Windows.Forms.Label();
            this._diastoleControlPanel = new System.Windows.Forms.Panel();
            this._markDiastoleVentricleBtn = new System.Windows.Forms.Button();
            this._diastoleEraseButton = new System.Windows.Forms.Button();
            this._diastoleClearButton = new System.Windows.Forms.Button();
            this._controlPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._leftRightSplitter)).BeginInit();
            this._leftRightSplitter.Panel1.SuspendLayout();
            this._leftRightSplitter.Panel2.SuspendLayout();
            this._leftRightSplitter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._selectionSplitter)).BeginInit();
            this._selectionSplitter.Panel1.SuspendLayout();
            this._selectionSplitter.Panel2.SuspendLayout();
            this._selectionSplitter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._editSplitter)).BeginInit();
            this._editSplitter.Panel1.SuspendLayout();
            this._editSplitter.Panel2.SuspendLayout();
            this._editSplitter.SuspendLayout();
            this._systoleEditPanel.SuspendLayout();
            this._systoleControlPanel.SuspendLayout();
            this._diastoleEditPanel.SuspendLayout();
            this._diastoleControlPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _controlPanel
            // 
            this._controlPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._controlPanel.Controls.Add(this._previewBtn);
            this._controlPanel.Controls.Add(this._okBtn);
            this._controlPanel.Controls.Add(this._cancelButton);
            resources.ApplyResources(this._controlPanel, "_controlPanel");
            this._controlPanel.Name = "_controlPanel";
            // 
            // _previewBtn
            // 
            resources.ApplyResources(this._previewBtn, "_previewBtn");
            this._previewBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this._previewBtn.ForeColor = System.Drawing.Color.Black;
            this._previewBtn.Name = "_previewBtn";
            this._previewBtn.UseVisualStyleBackColor = false;
            this._previewBtn.Click += new System.EventHandler(this.OnPreviewButtonClicked);
            // 
            // _okBtn
            // 
            resources.ApplyResources(this._okBtn, "_okBtn");
            this._okBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this._okBtn.ForeColor = System.Drawing.Color.Black;
            this._okBtn.Name = "_okBtn";
            this._okBtn.UseVisualStyleBackColor = false;
            this._okBtn.Click += new System.EventHandler(this.OnOkBtnClicked);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.ForeColor = System.Drawing.Color.Black;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = false;
            // 
            // _leftRightSplitter
            // 
            resources.ApplyResources(this._leftRightSplitter, "_leftRightSplitter");
            this._leftRightSplitter.Name = "_leftRightSplitter";
            // 
            // _leftRightSplitter.Panel1
            // 
            this._leftRightSplitter.Panel1.Controls.Add(this._selectionSplitter);
            // 
            // _leftRightSplitter.Panel2
            // 
            this._leftRightSplitter.Panel2.Controls.Add(this._editSplitter);
            // 
            // _selectionSplitter
            // 
            resources.ApplyResources(this._selectionSplitter, "_selectionSplitter");
            this._selectionSplitter.Name = "_selectionSplitter";
            // 
            // _selectionSplitter.Panel1
            // 
            this._selectionSplitter.Panel1.Controls.Add(this._crossLocalizePanel);
            // 
            // _selectionSplitter.Panel2
            // 
            this._selectionSplitter.Panel2.Controls.Add(this._selectionPanel);
            // 
            // _crossLocalizePanel
            // 
            this._crossLocalizePanel.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this._crossLocalizePanel, "_crossLocalizePanel");
            this._crossLocalizePanel.Name = "_crossLocalizePanel";
            // 
            // _selectionPanel
            // 
            this._selectionPanel.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this._selectionPanel, "_selectionPanel");
            this._selectionPanel.Name = "_selectionPanel";
            // 
            // _editSplitter
            // 
            resources.ApplyResources(this._editSplitter, "_editSplitter");
            this._editSplitter.Name = "_editSplitter";
            // 
            // _editSplitter.Panel1
            // 
            this._editSplitter.Panel1.Controls.Add(this._systoleEditPanel);
            // 
            // _editSplitter.Panel2
            // 
            this._editSplitter.Panel2.Controls.Add(this._diastoleEditPanel);
            // 
            // _systoleEditPanel
            // 
            this._systoleEditPanel.AllowDrop = true;
            this._systoleEditPanel.BackColor = System.Drawing.Color.Black;
            this._systoleEditPanel.Controls.Add(this._systoleLabel1);
            this._systoleEditPanel.Controls.Add(this._systoleLabel2);
            this._systoleEditPanel.Controls.Add(this._systoleControlPanel);
            resources.ApplyResources(this._systoleEditPanel, "_systoleEditPanel");
            this._systoleEditPanel.Name = "_systoleEditPanel";
            // 
            // _systoleLabel1
            // 
            resources.ApplyResources(this._systoleLabel1, "_systoleLabel1");
            this._systoleLabel1.ForeColor = System.Drawing.Color.White;
            this._systoleLabel1.Name = "_systoleLabel1";
            // 
            // _systoleLabel2
            // 
            resources.ApplyResources(this._systoleLabel2, "_systoleLabel2");
            this._systoleLabel2.ForeColor = System.Drawing.Color.White;
            this._systoleLabel2.Name = "_systoleLabel2";
            // 
            // _systoleControlPanel
            // 
            this._systoleControlPanel.BackColor = System.Drawing.Color.Black;
            this._systoleControlPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._systoleControlPanel.Controls.Add(this._markSystoleVentricleBtn);
            this._systoleControlPanel.Controls.Add(this._systoleEraseButton);
            this._systoleControlPanel.Controls.Add(this._systoleClearButton);
            resources.ApplyResources(this._systoleControlPanel, "_systoleControlPanel");
            this._systoleControlPanel.Name = "_systoleControlPanel";
            // 
            // _markSystoleVentricleBtn
            // 
            resources.ApplyResources(this._markSystoleVentricleBtn, "_markSystoleVentricleBtn");
            this._markSystoleVentricleBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this._markSystoleVentricleBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
            this._markSystoleVentricleBtn.Name = "_markSystoleVentricleBtn";
            this._markSystoleVentricleBtn.UseVisualStyleBackColor = false;
            this._markSystoleVentricleBtn.Click += new System.EventHandler(this.OnMarkSystoleVentricleBtnClick);
            // 
            // _systoleEraseButton
            // 
            resources.ApplyResources(this._systoleEraseButton, "_systoleEraseButton");
            this._systoleEraseButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this._systoleEraseButton.ForeColor = System.Drawing.Color.WhiteSmoke;
            this._systoleEraseButton.Name = "_systoleEraseButton";
            this._systoleEraseButton.UseVisualStyleBackColor = false;
            // 
            // _systoleClearButton
            // 
            resources.ApplyResources(this._systoleClearButton, "_systoleClearButton");
            this._systoleClearButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this._systoleClearButton.ForeColor = System.Drawing.Color.WhiteSmoke;
            this._systoleClearButton.Name = "_systoleClearButton";
            this._systoleClearButton.UseVisualStyleBackColor = false;
            // 
            // _diastoleEditPanel
            // 
            this._diastoleEditPanel.AllowDrop = true;
            this._diastoleEditPanel.BackColor = System.Drawing.Color.Black;
            this._diastoleEditPanel.Controls.Add(this._diastoleLabel1);
            this._diastoleEditPanel.Controls.Add(this._diastoleLabel2);
            this._diastoleEditPanel.Controls.Add(this._diastoleControlPanel);
            resources.ApplyResources(this._diastoleEditPanel, "_diastoleEditPanel");
            this._diastoleEditPanel.Name = "_diastoleEditPanel";
            // 
            // _diastoleLabel1
            // 
            resources.ApplyResources(this._diastoleLabel1, "_diastoleLabel1");
            this._diastoleLabel1.ForeColor = System.Drawing.Color.White;
            this._diastoleLabel1.Name = "_diastoleLabel1";
            // 
            // _diastoleLabel2
            // 
            resources.ApplyResources(this._diastoleLabel2, "_diastoleLabel2");
            this._diastoleLabel2.ForeColor = System.Drawing.Color.White;
            this._diastoleLabel2.Name = "_diastoleLabel2";
            // 
            // _diastoleControlPanel
            // 
            this._diastoleControlPanel.BackColor = System.Drawing.Color.Black;
            this._diastoleControlPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._diastoleControlPanel.Controls.Add(this._markDiastoleVentricleBtn);
            this._diastoleControlPanel.Controls.Add(this._diastoleEraseButton);
            this._diastoleControlPanel.Controls.Add(this._diastoleClearButton);
            resources.ApplyResources(this._diastoleControlPanel, "_diastoleControlPanel");
            this._diastoleControlPanel.ForeColor = System.Drawing.Color.Silver;
            this._diastoleControlPanel.Name = "_diastoleControlPanel";
            // 
            // _markDiastoleVentricleBtn
            // 
            resources.ApplyResources(this._markDiastoleVentricleBtn, "_markDiastoleVentricleBtn");
            this._markDiastoleVentricleBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this._markDiastoleVentricleBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
            this._markDiastoleVentricleBtn.Name = "_markDiastoleVentricleBtn";
            this._markDiastoleVentricleBtn.UseVisualStyleBackColor = false;
            this._markDiastoleVentricleBtn.Click += new System.EventHandler(this.OnMarkDiastoleVentricleBtnClick);
            // 
            // _diastoleEraseButton
            // 
            resources.ApplyResources(this._diastoleEraseButton, "_diastoleEraseButton");
            this._diastoleEraseButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this._diastoleEraseButton.ForeColor = System.Drawing.Color.WhiteSmoke;
            this._diastoleEraseButton.Name = "_diastoleEraseButton";
            this._diastoleEraseButton.UseVisualStyleBackColor = false;
            // 
            // _diastoleClearButton
            // 
            resources.ApplyResources(this._diastoleClearButton, "_diastoleClearButton");
            this._diastoleClearButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this._diastoleClearButton.ForeColor = System.Drawing.Color.WhiteSmoke;
            this._diastoleClearButton.Name = "_diastoleClearButton";
            this._diastoleClearButton.UseVisualStyleBackColor = false;
            // 
            // MREjectionFractionForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._leftRightSplitter);
            this.Controls.Add(this._controlPanel);
            this.MinimizeBox = false;
            this.Name = "MREjectionFractionForm";
            this._controlPanel.ResumeLayout(false);
            this._controlPanel.PerformLayout();
            this._leftRightSplitter.Panel1.ResumeLayout(false);
            this._leftRightSplitter.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._leftRightSplitter)).EndInit();
            this._leftRightSplitter.ResumeLayout(false);
            this._selectionSplitter.Panel1.ResumeLayout(false);
            this._selectionSplitter.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._selectionSplitter)).EndInit();
            this._selectionSplitter.ResumeLayout(false);
            this._editSplitter.Panel1.ResumeLayout(false);
            this._editSplitter.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._editSplitter)).EndInit();
            this._editSplitter.ResumeLayout(false);
            this._systoleEditPanel.ResumeLayout(false);
            this._systoleEditPanel.PerformLayout();
            this._systoleControlPanel.ResumeLayout(false);
            this._systoleControlPanel.PerformLayout();
            this._diastoleEditPanel.ResumeLayout(false);
            this._diastoleEditPanel.PerformLayout();
            this._diastoleControlPanel.ResumeLayout(false);
            this._diastoleControlPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// One entry per subseries. Value1 is the systole copy and Value2 the diastole copy, as set
        /// by the drop handlers and cleared by the clear buttons.
        /// </summary>
        private class ImagePair
        {
            ImageDocumentViewModel _value1;
            ImageDocumentViewModel _value2;

            public ImagePair()
            {
            }

            public ImagePair(ImageDocumentViewModel value1, ImageDocumentViewModel value2)
            {
                _value1 = value1;
                _value2 = value2;
            }

            public ImageDocumentViewModel Value1
            {
                get { return _value1; }
                set { _value1 = value; }
            }

            public ImageDocumentViewModel Value2
            {
                get { return _value2; }
                set { _value2 = value; }
            }

            /// <summary>
            /// Replaces both sides at once. The two-argument constructor does the same at creation.
            /// </summary>
            public void SetImagePair(ImageDocumentViewModel value1, ImageDocumentViewModel value2)
            {
                _value1 = value1;
                _value2 = value2;
            }
        }

        /// <summary>
        /// Pairs a finished ejection-fraction annotation with the annotation type in force when its
        /// drag ended.
        /// </summary>
        private class EjectionFractionAnnotationHolder
        {
            public EjectionFractionAnnotationHolder(AnnotationEjectionFraction annotation, EjectionFractionType type)
            {
                Annotation = annotation;
                Type = type;
            }

            public AnnotationEjectionFraction Annotation { get; set; }

            public EjectionFractionType Type { get; set; }
        }

        /// <summary>
        /// Converts the summed voxel volumes by dividing by 1000. With millimetre pixel spacing and
        /// slice sizes, as DICOM uses, this turns cubic millimetres into millilitres.
        /// </summary>
        private class EjectionResults
        {
            public Double SystolicVolume        { get; private set; }
            public Double DiastolicVolume       { get; private set; }
            public Double StrokeVolume          { get; private set; }
            public Double EjectionFraction      { get; private set; }
            public Double SystolicMuscleVolume  { get; private set; }
            public Double DiastolicMuscleVolume { get; private set; }

            public EjectionResults(Double systolicVolume, Double diastolicVolume, Double systolicMuscleVolume, Double diastolicMuscleVolume)
            {
                //-----Process the raw info-----
                this.SystolicVolume        = systolicVolume  / 1000;
                this.DiastolicVolume       = diastolicVolume / 1000;
                this.StrokeVolume          = this.DiastolicVolume - this.SystolicVolume;
                // Example: diastolic 120 and systolic 50 give a stroke volume of 70 and a fraction
                // of 70 / 120 ≈ 0.583. If the diastolic volume is 0, double division gives
                // infinity, or NaN when the stroke is also 0.
                this.EjectionFraction      = this.StrokeVolume / this.DiastolicVolume;
                this.DiastolicMuscleVolume = diastolicMuscleVolume / 1000;
                this.SystolicMuscleVolume  = systolicMuscleVolume / 1000;
            }
        }

        #region IHangingProtocolParentControl Members

        public void OnSelectionActiveChildChangedHandler(IHangingProtocolParentControl sender, IHangingProtocolControl lastActiveChild)
        {
            //default no action
        }

        #endregion

        /// <summary>
        /// Centres the measured string in the rectangle. Integer halving of the rectangle and float
        /// halving of the text size can leave it up to half a pixel off.
        /// </summary>
        private void DrawTextCentered(Graphics g, Font f, Brush b, string str, Rectangle rect)
        {
            SizeF size = g.MeasureString(str, f);
            g.DrawString(str, f, b, (rect.X + rect.Width / 2) - (size.Width / 2), (rect.Y + rect.Height / 2) - (size.Height / 2));
        }

        /// <summary>
        /// Voxel volume times the number of points. Example: 1.5 × 1.5 spacing gives 2.25 per
        /// pixel, and with thickness 8 that is 18 per point, so 1000 points give 18000, which
        /// EjectionResults shows as 18.000.
        /// </summary>
        private Double CalculateVolumeOfPoints(ImageDocumentViewModel imageDoc, List<PointF> points)
        {
            double pixelArea = 1;
            double volume = 1;
            float sliceSpacing = 0;
            float sliceThickness = 0;

            // Slice spacing keeps its value of 0 if the tag is absent, and it is used only when
            // the slice thickness is not positive.
            imageDoc.ImageView.DicomImage.GetFloat(ImageDicomFileDocumentViewModel.Tag.SLICE_SPACING, ref sliceSpacing);
            sliceThickness = imageDoc.ImageView.DicomImage.SliceThickness;

            pixelArea = imageDoc.ImageView.DicomImage.PixelSpacingX * imageDoc.ImageView.DicomImage.PixelSpacingY;

            // Slice thickness comes first, then slice spacing. If neither is positive, the pixel
            // area alone is used, so the result becomes an area.
            if (sliceThickness > 0)
            {
                volume = (pixelArea * sliceThickness);
            }
            else if (sliceSpacing > 0)
            {
                volume = (pixelArea * sliceSpacing);
            }
            else
            {
                volume = pixelArea;
            }

            // The point list is the outline's own point collection, so its count stands for the
            // pixels it covers.
            return volume * points.Count;
        }

        #region IImageViewSettingsProvider Members

        /// <summary>
        /// Only the edit boxes use this form as their settings provider, so they are the only ones
        /// repainted.
        /// </summary>
        private void ZoomChanged()
        {
            if (_diastoleControl != null)
            {
                _diastoleControl.Invalidate(true);
            }

            if (_systoleControl != null)
            {
                _systoleControl.Invalidate(true);
            }
        }

        /// <summary>
        /// Returns the shared zoom once one has been set. Before that, each copy keeps the default
        /// it passes in.
        /// </summary>
        public ZoomProperties GetZoom(ZoomProperties defaultZoom)
        {
            if (Zoom.HasValue)
            {
                return Zoom.Value;
            }

            return defaultZoom;
        }

        /// <summary>
        /// Stores and repaints only when the zoom is new or differs, so repeated identical settings
        /// cause no redraw.
        /// </summary>
        public void SetZoom(ZoomProperties newZoom)
        {
            bool zoomChanged = false;
            if (!Zoom.HasValue || !Zoom.Value.Equals(newZoom))
            {
                zoomChanged = true;
            }

            if (zoomChanged)
            {
                this.Zoom = newZoom;
                ZoomChanged();
            }
        }

        /// <summary>
        /// Fixed answers: no teaching images, no studies from other patients, and the filter stays
        /// off with any setting ignored.
        /// </summary>
        public bool IsTeachingStudyImage(string imageUID, string seriesUID, string studyUID)
        {
            return false;
        }

        public bool AreStudiesFromDifferentPatientsVisible
        {
            get { return false; }
        }

        public bool IsTabarFilterEnabled
        {
            get { return false; }
            set { return; }
        }

        public Rectangle OldClientRectangle
        {
            get
            {
                return _oldClientRectangle;
            }
            set
            {
                _oldClientRectangle = value;
            }
        }

        /// <summary>
        /// Always returns the caller's default and ignores any value that is set, so this dialog
        /// has no highlight threshold of its own.
        /// </summary>
        public int? GetHighlightThreshold(int? defaultValue)
        {
            return defaultValue;
        }

        public void SetHighlightThreshold(int? newValue)
        {
        }

        public bool ShowScale { get; set; }

        /// <summary>
        /// A new default criteria object is returned on each read.
        /// </summary>
        public WindowLevelCriteria WindowLevelCriteria
        {
            get
            {
                return new WindowLevelCriteria();
            }

        }

        /// <summary>
        /// Copies in this dialog are never colourised, and no colour map is supplied.
        /// </summary>
        public bool ShouldColorize(bool defaultValue)
        {
            return false;
        }

        public System.Drawing.Imaging.ColorMap[] GetColorMap(string defaultColorMap)
        {
            return null;
        }

        public string ColorMapName { get; set; }

        #endregion
    }

}
