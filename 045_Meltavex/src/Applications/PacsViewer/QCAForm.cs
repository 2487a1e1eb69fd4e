/*
 * Runs a step-by-step dialog on a private copy of a series. The user draws three length
 * measurements in order: normal vessel diameter, minimum diameter and lesion length. The dialog
 * then computes percent stenosis and renders a 1024-pixel square results image into a new
 * one-image series. Next and Back move the State value up or down through EnterState, and the
 * image control's drag events store the annotation being drawn in the field for the current step.
 * The first measurement clones the current image into _referenceImage, and every later step, the
 * validity checks and the results image all read from it. Accepting the results keeps the new
 * series for the caller through NewSeries; closing any other way disposes it together with the
 * copied source series.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerDicomImaging;
using Annotation = Meltavex.Pacs.ViewerDicomImaging.Annotation;
using AnnotationMeasureLength = Meltavex.Pacs.ViewerDicomImaging.AnnotationMeasureLength;
using AnnotationReferencesProvider = Meltavex.Pacs.ViewerDicomImaging.AnnotationReferencesProvider;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Libraries.Dicom;
using Meltavex.Libraries.DicomControls;

namespace Meltavex.Applications.PacsViewer
{
    using DicomImageView = Meltavex.Pacs.ViewerDicomImaging.DicomImageView;
    using GdiGraphicsRenderer = Meltavex.Pacs.ViewerDicomImaging.GdiGraphicsRenderer;
    using ZoomProperties = Meltavex.Pacs.ViewerDicomImaging.ZoomProperties;
    using RegionalCalibration = Meltavex.Pacs.ViewerDicomImaging.RegionalCalibration;
    using UnitType = Meltavex.Pacs.ViewerDicomImaging.UnitType;

    /// <summary>
    /// Child window that owns the copied series, the three measurement annotations, the reference
    /// image and the results series until it closes.
    /// </summary>
    public class QCAForm : ViewerChildWindow
    {
        /// <summary>
        /// Next and Back add or subtract 1 from the underlying int, so the declared order is the
        /// order of the steps (0 to 3). Back is disabled in NormalDiameter, and Next in Results
        /// accepts the dialog instead of adding 1, so the value stays within 0..3.
        /// </summary>
        enum State
        {
            NormalDiameter,
            MinimumDiameter,
            LesionLength,
            Results
        }

        /// <summary>
        /// The results bitmap is RESULTS_IMAGE_WIDTH pixels on both sides, and the header and
        /// caption are centred on x = 512, which is half of it.
        /// </summary>
        private const int RESULTS_IMAGE_WIDTH = 1024;
        /// <summary>
        /// A 768-wide table placed at x = 128 leaves 128 pixels on each side of the 1024 bitmap, so
        /// the table is centred.
        /// </summary>
        private const int TABLE_WIDTH = 768;
        private const int TABLE_TOP = 125;
        /// <summary>
        /// The value column is 768 - 460 = 308 wide, which is the width used for the value-cell
        /// rectangle in ShowResults.
        /// </summary>
        private const int LABEL_COLUMN_WIDTH = 460;
        /// <summary>
        /// With 5 rows of 60 pixels starting at y = 125, the table's bottom edge is at y = 425.
        /// </summary>
        private const int ROW_HEIGHT = 60;
        private const int NUM_ROWS = 5;

        /// <summary>
        /// A copy made by MakeCopyOfSourceSeries and owned by this form. OnClosed disposes it.
        /// </summary>
        DisplaySetDocumentViewModel _sourceSeries;
        /// <summary>
        /// Built by ShowResults. It is disposed when the user goes back from Results or when the
        /// form closes without acceptance.
        /// </summary>
        DisplaySetDocumentViewModel _newSeries;
        ImageDocumentViewModel _newImage;
        bool _showUnits;
        /// <summary>
        /// Cleared only when Next is pressed in Results, so OnClosed leaves NewSeries alive for the
        /// caller.
        /// </summary>
        bool _disposeNewSeries = true;
        /// <summary>
        /// Captured when the form is constructed. ShowResults assigns it to Annotation.StartDate.
        /// </summary>
        DateTime startTime = DateTime.Now;

        /// <summary>
        /// Index into _sourceSeries. Because the copy keeps the source order, it also matches
        /// positions in the original series.
        /// </summary>
        int _currentImageIdx;
        /// <summary>
        /// Sums the vertical mouse movement during a rapid-scroll drag. It is reset when the drag
        /// begins and after each step it triggers.
        /// </summary>
        int dragDelta = 0;
        ImageControl _imageControl;
        State _state = State.NormalDiameter;
        /// <summary>
        /// Copy of the image the normal diameter was drawn on. While it exists, image navigation
        /// and rapid scroll are blocked. All later measurements, the calibration checks and the
        /// results image use it.
        /// </summary>
        ImageDocumentViewModel _referenceImage = null;
        AnnotationMeasureLength _normalDiameterAnnotation = null;
        AnnotationMeasureLength _minimumDiameterAnnotation = null;
        AnnotationMeasureLength _lesionLengthAnnotation = null;

        private System.Windows.Forms.Label instructionsLabel;
        private System.Windows.Forms.Button nextButton;
        private System.Windows.Forms.Button backButton;
        private System.Windows.Forms.Panel navigationPanel;
        private System.Windows.Forms.Panel buttonPanel;
        private System.Windows.Forms.Button eraseButton;
        private System.Windows.Forms.Button prevFrameButton;
        private System.Windows.Forms.Button nextFrameButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Panel imagePanel;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.FlowLayoutPanel _navigationPanel;
        private System.Windows.Forms.Button _prevImageBtn;
        private System.Windows.Forms.Button _nextImageBtn;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Only the designer may use this constructor; outside DesignMode it throws before any
        /// controls are built.
        /// </summary>
        public QCAForm()
        {
            if (!DesignMode)
            {
                throw new NotSupportedException(Strings.QCAForm0001);
            }
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent runs first so that imagePanel and the buttons exist before the image
        /// control is added and before SetActiveDocument and EnterState set their enabled states.
        /// </summary>
        public QCAForm(DisplaySetDocumentViewModel sourceSeries, Form parent, IDialogPreferenceProvider prefProvider) : base(parent, prefProvider)
        {
            InitializeComponent();

            // Every later read and write goes to the copy, so the series passed in is not changed
            // by frame changes made here.
            this._sourceSeries = this.MakeCopyOfSourceSeries(sourceSeries);

            this._imageControl = RenderingProviders.CreateImageControl();
            this._imageControl.Dock = DockStyle.Fill;
            this.imagePanel.Controls.Add(this._imageControl);
            this._imageControl.DragOpBeginning += OnDragOpBeginning;
            this._imageControl.DragOpPerformed += OnDragOpPerformed;
            this._imageControl.DragOpEnded += OnDragOpEnded;

            // The index is read from the original series but used on the copy. This works because
            // the copy holds the same images in the same order.
            this._currentImageIdx = sourceSeries.FirstVisibleImageIdx;
            this.SetActiveDocument(this._sourceSeries[this._currentImageIdx]);
            this.EnterState(State.NormalDiameter);
            // Units are shown when the first image has pixel spacing, a calibration or regional
            // calibration. This flag is based on image 0 only, not on the image being measured.
            this._showUnits = this._sourceSeries[0].ImageView.DicomImage.HasPixelSpacing || this._sourceSeries[0].ImageView.DicomImage.HasBeenCalibrated || this._sourceSeries[0].ImageView.DicomImage.HasRegionalCalibration;
        }

        public DisplaySetDocumentViewModel SourceSeries { get { return this._sourceSeries; } }

        public DisplaySetDocumentViewModel NewSeries { get { return this._newSeries; } }

        /// <summary>
        /// Builds a display set that shares document data, parent and annotation references
        /// provider with the source. Each image is added through CopyImage in order, window and
        /// level are carried over, and the copy is marked Loaded because its images are already
        /// present.
        /// </summary>
        private DisplaySetDocumentViewModel MakeCopyOfSourceSeries(DisplaySetDocumentViewModel sourceSeries)
        {
            var newSeries = new DisplaySetDocumentViewModel(sourceSeries.DocumentData, sourceSeries.Parent)
            {
                AnnotationReferencesProvider = sourceSeries.AnnotationReferencesProvider
            };

            newSeries.SetShouldCalculateWindowLevelWithoutController(true);

            newSeries.SetImageWindowLevel(sourceSeries.Window, sourceSeries.Level, false, true);
            foreach (ImageDocumentViewModel image in sourceSeries)
            {
                ImageDocumentViewModel newImage = CopyImage(image);
                newSeries.AddImage(newImage);
            }
            newSeries.State = DocumentState.Loaded;

            return newSeries;
        }

        /// <summary>
        /// DICOM images are copied with their own copy constructor and then set to the same frame.
        /// Any other image is copied through the base constructor, which takes the frame number
        /// directly. Both paths then copy the settings provider, a fixed icon mask and the window
        /// centre and width.
        /// </summary>
        private ImageDocumentViewModel CopyImage(ImageDocumentViewModel imageDoc)
        {
            ImageDocumentViewModel newImage = null;
            if (imageDoc is DicomImageDocumentViewModel)
            {
                var dicomImage = new DicomImageDocumentViewModel(imageDoc as DicomImageDocumentViewModel);
                dicomImage.SetFrame(imageDoc.ImageView.FrameNumber);
                newImage = dicomImage;
            }
            else
            {
                newImage = new ImageDocumentViewModel(imageDoc, imageDoc.ImageView.FrameNumber);
            }

            newImage.ImageViewSettingsProvider = imageDoc.ImageViewSettingsProvider;
            newImage.ImageIconMask = ImageIconType.keyImages | ImageIconType.criticalFinding | ImageIconType.TeachingFile;
            newImage.ImageView.WindowCenter = imageDoc.ImageView.WindowCenter;
            newImage.ImageView.WindowWidth = imageDoc.ImageView.WindowWidth;
            return newImage;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QCAForm));
            this.instructionsLabel = new System.Windows.Forms.Label();
            this.nextButton = new System.Windows.Forms.Button();
            this.backButton = new System.Windows.Forms.Button();
            this.navigationPanel = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this._navigationPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._prevImageBtn = new System.Windows.Forms.Button();
            this._nextImageBtn = new System.Windows.Forms.Button();
            this.prevFrameButton = new System.Windows.Forms.Button();
            this.nextFrameButton = new System.Windows.Forms.Button();
            this.eraseButton = new System.Windows.Forms.Button();
            this.imagePanel = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.navigationPanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this._navigationPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // instructionsLabel
            // 
            resources.ApplyResources(this.instructionsLabel, "instructionsLabel");
            this.instructionsLabel.Name = "instructionsLabel";
            // 
            // nextButton
            // 
            resources.ApplyResources(this.nextButton, "nextButton");
            this.nextButton.Name = "nextButton";
            this.nextButton.Click += new System.EventHandler(this.OnNextClicked);
            // 
            // backButton
            // 
            resources.ApplyResources(this.backButton, "backButton");
            this.backButton.Name = "backButton";
            this.backButton.Click += new System.EventHandler(this.OnBackClicked);
            // 
            // navigationPanel
            // 
            this.navigationPanel.Controls.Add(this.cancelButton);
            this.navigationPanel.Controls.Add(this.nextButton);
            this.navigationPanel.Controls.Add(this.backButton);
            resources.ApplyResources(this.navigationPanel, "navigationPanel");
            this.navigationPanel.Name = "navigationPanel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this._navigationPanel);
            this.buttonPanel.Controls.Add(this.eraseButton);
            resources.ApplyResources(this.buttonPanel, "buttonPanel");
            this.buttonPanel.Name = "buttonPanel";
            // 
            // _navigationPanel
            // 
            resources.ApplyResources(this._navigationPanel, "_navigationPanel");
            this._navigationPanel.Controls.Add(this._prevImageBtn);
            this._navigationPanel.Controls.Add(this._nextImageBtn);
            this._navigationPanel.Controls.Add(this.nextFrameButton);
            this._navigationPanel.Controls.Add(this.prevFrameButton);
            this._navigationPanel.Name = "_navigationPanel";
            // 
            // _prevImageBtn
            // 
            resources.ApplyResources(this._prevImageBtn, "_prevImageBtn");
            this._prevImageBtn.Name = "_prevImageBtn";
            this._prevImageBtn.UseVisualStyleBackColor = true;
            this._prevImageBtn.Click += new System.EventHandler(this.OnPrevImageClicked);
            // 
            // _nextImageBtn
            // 
            resources.ApplyResources(this._nextImageBtn, "_nextImageBtn");
            this._nextImageBtn.Name = "_nextImageBtn";
            this._nextImageBtn.UseVisualStyleBackColor = true;
            this._nextImageBtn.Click += new System.EventHandler(this.OnNextImageClicked);
            // 
            // prevFrameButton
            // 
            resources.ApplyResources(this.prevFrameButton, "prevFrameButton");
            this.prevFrameButton.Name = "prevFrameButton";
            this.toolTip.SetToolTip(this.prevFrameButton, resources.GetString("prevFrameButton.ToolTip"));
            this.prevFrameButton.Click += new System.EventHandler(this.OnPrevFrameClicked);
            // 
            // nextFrameButton
            // 
            resources.ApplyResources(this.nextFrameButton, "nextFrameButton");
            this.nextFrameButton.Name = "nextFrameButton";
            this.toolTip.SetToolTip(this.nextFrameButton, resources.GetString("nextFrameButton.ToolTip"));
            this.nextFrameButton.Click += new System.EventHandler(this.OnNextFrameClicked);
            // 
            // eraseButton
            // 
            resources.ApplyResources(this.eraseButton, "eraseButton");
            this.eraseButton.Name = "eraseButton";
            this.toolTip.SetToolTip(this.eraseButton, resources.GetString("eraseButton.ToolTip"));
            this.eraseButton.Click += new System.EventHandler(this.OnEraseButtonClicked);
            // 
            // imagePanel
            // 
            this.imagePanel.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.imagePanel, "imagePanel");
            this.imagePanel.Name = "imagePanel";
            // 
            // QCAForm
            // 
            this.AcceptButton = this.nextButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.imagePanel);
            this.Controls.Add(this.buttonPanel);
            this.Controls.Add(this.navigationPanel);
            this.Controls.Add(this.instructionsLabel);
            this.MinimizeBox = false;
            this.Name = "QCAForm";
            this.navigationPanel.ResumeLayout(false);
            this.buttonPanel.ResumeLayout(false);
            this._navigationPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region Annotation Handling

        /// <summary>
        /// Removes the normal-diameter line from the reference image's annotation manager, using
        /// the image's annotation instance UID and original frame number as the key, and then
        /// disposes the reference copy. Both other Clear methods dereference _referenceImage, so
        /// every caller runs them before this one.
        /// </summary>
        private void ClearNormalDiameterAnnotation()
        {
            if (this._referenceImage != null)
            {
                if (this._normalDiameterAnnotation != null)
                {
                    this._referenceImage.ImageView.DicomImage.AnnotationManager.RemoveAnnotation(this._referenceImage.ImageView.DicomImage.InstanceUidForAnnotations, this._referenceImage.ImageView.OriginalFrameNumber, this._normalDiameterAnnotation);
                }
                this._referenceImage.Dispose();
            }
            this._referenceImage = null;
            this._normalDiameterAnnotation = null;

            // These were disabled when the first measurement started. Turning them back on lets
            // the user pick another frame before the measurement is redrawn.
            this.prevFrameButton.Enabled = true;
            this.nextFrameButton.Enabled = true;

        }

        /// <summary>
        /// Needs a non-null _referenceImage whenever a minimum-diameter annotation exists. This
        /// holds because that annotation can only be drawn after the reference image has been
        /// created.
        /// </summary>
        private void ClearMinimumDiameterAnnotation()
        {
            if (this._minimumDiameterAnnotation != null)
            {
                this._referenceImage.ImageView.DicomImage.AnnotationManager.RemoveAnnotation(this._referenceImage.ImageView.DicomImage.InstanceUidForAnnotations, this._referenceImage.ImageView.OriginalFrameNumber, this._minimumDiameterAnnotation);
            }
            this._minimumDiameterAnnotation = null;
        }

        private void ClearLesionLengthAnnotation()
        {
            if (this._lesionLengthAnnotation != null)
            {
                this._referenceImage.ImageView.DicomImage.AnnotationManager.RemoveAnnotation(this._referenceImage.ImageView.DicomImage.InstanceUidForAnnotations, this._referenceImage.ImageView.OriginalFrameNumber, this._lesionLengthAnnotation);
            }
            this._lesionLengthAnnotation = null;
        }

        /// <summary>
        /// Disposes the results series and forgets the image inside it. Calling it again, or when
        /// no results exist, does nothing.
        /// </summary>
        private void ClearResults()
        {
            if (this._newSeries != null)
            {
                this._newSeries.Dispose();
                this._newSeries = null;
                this._newImage = null;
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Clears the static annotation start time that EnterState and ShowResults set, so other
        /// views are not affected after this dialog closes.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            //Reset measurement annotation start time
            Annotation.StartDate = DateTime.MinValue;

            // Order matters: the lesion and minimum clears read _referenceImage, which the normal
            // clear disposes.
            this.ClearLesionLengthAnnotation();
            this.ClearMinimumDiameterAnnotation();
            this.ClearNormalDiameterAnnotation();

            CommandProcessor.StudyForm_ResetCursor(null);

            base.OnClosed(e);

            this._sourceSeries.Dispose();

            // Only an accepted dialog keeps the results series, and it then belongs to the caller
            // through NewSeries.
            if (this._disposeNewSeries)
            {
                this.ClearResults();
            }            

            this._sourceSeries = null;
        }

        /// <summary>
        /// Clears the current step's measurement and every later one, because later steps are drawn
        /// on the same reference frame. Next stays disabled until a new line is completed. A
        /// measure drag also calls this before it starts, so each drag replaces the previous line.
        /// </summary>
        private void OnEraseButtonClicked(object sender, EventArgs e)
        {
            switch (this._state)
            {
                case State.NormalDiameter:
                    this.ClearLesionLengthAnnotation();
                    this.ClearMinimumDiameterAnnotation();
                    this.ClearNormalDiameterAnnotation();
                    break;
                case State.MinimumDiameter:
                    this.ClearLesionLengthAnnotation();
                    this.ClearMinimumDiameterAnnotation();
                    break;
                case State.LesionLength:
                    this.ClearLesionLengthAnnotation();
                    break;
            }
            this.nextButton.Enabled = false;
        }

        private void OnPrevFrameClicked(object sender, EventArgs e)
        {
            ChangeFrame(-1);
        }

        private void OnNextFrameClicked(object sender, EventArgs e)
        {
            ChangeFrame(+1);
        }

        private void OnPrevImageClicked(object sender, EventArgs e)
        {
            ChangeImage(-1);
        }

        private void OnNextImageClicked(object sender, EventArgs e)
        {
            ChangeImage(+1);
        }

        /// <summary>
        /// Back is disabled in the first step, so the cast never produces a value below
        /// NormalDiameter.
        /// </summary>
        private void OnBackClicked(object sender, EventArgs e)
        {
            this.EnterState((State)((int)this._state - 1));
        }

        /// <summary>
        /// In Results this accepts the dialog. In the other steps Next is enabled only once that
        /// step's line is complete, so a step is never entered without the measurement before it.
        /// </summary>
        private void OnNextClicked(object sender, EventArgs e)
        {
            if (this._state == State.Results)
            {
                this._disposeNewSeries = false;
                this.DialogResult = DialogResult.OK;
                return;
            }

            this.EnterState((State)((int)this._state + 1));
        }

        /// <summary>
        /// Drags are ignored on the results image. A rapid scroll starts with an empty movement
        /// total. A measure drag first erases this step's line and the later ones, then starts a
        /// new line through CommandProcessor.
        /// </summary>
        private void OnDragOpBeginning(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
        {
            if (this._state == State.Results)
                return;

            ImageControl.ImageDragMode dragMode = (ImageControl.ImageDragMode)e.Mode;
            switch (dragMode)
            {
                case ImageControl.ImageDragMode.RAPID_SCROLL:
                    //Variable for moving more than one frame at a 
                    //time depending on the distance the mouse was moved.
                    this.dragDelta = 0;
                    break;

                case ImageControl.ImageDragMode.ANNOTATE_MEASURE:
                    this.OnEraseButtonClicked(null, null);
                    CommandProcessor.AnnotateMeasure(sender, e, CommandProcessor.DragSubOp.DragBegin);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rapid scroll moves one frame or image each time the summed Y movement exceeds the
        /// scroll-sensitivity preference. For example, with sensitivity 10 and deltas 4, 4, 4, the
        /// third move gives 12 &gt; 10, one step is taken in the direction of that last delta, and
        /// the total returns to 0.
        /// </summary>
        private void OnDragOpPerformed(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
        {
            if (this._state == State.Results)
                return;

            ImageControl.ImageDragMode dragMode = (ImageControl.ImageDragMode)e.Mode;
            switch (dragMode)
            {
                case ImageControl.ImageDragMode.RAPID_SCROLL:
                    //Do not allow image scroll if reference 
                    //image has been created, could cause a crash.
                    if (this._referenceImage == null)
                    {
                        //Add y delta to move variable, increase image when its 
                        //greater than the mouse scroll sensitivity preference.
                        this.dragDelta += e.Deltas.Y;
                        if (Math.Abs(this.dragDelta) > Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.MouseScrollSensitivity)
                        {
                            if (e.Deltas.Y > 0)
                            {
                                this.ChangeFrameOrImage(1);
                            }
                            else if (e.Deltas.Y < 0)
                            {
                                this.ChangeFrameOrImage(-1);
                            }

                            this._imageControl.Refresh();
                            e.SomethingChanged = true;
                            this.dragDelta = 0;
                        }
                    }
                    break;

                // Each move is forwarded first so the tool can create or update the annotation in
                // progress. The first move in a step then captures that annotation into the step's
                // field.
                case ImageControl.ImageDragMode.ANNOTATE_MEASURE:
                    e.SomethingChanged = true;
                    CommandProcessor.AnnotateMeasure(this._imageControl, e, CommandProcessor.DragSubOp.DragMove);
                    switch (this._state)
                    {
                        case State.NormalDiameter:
                            // The first stroke of the normal diameter fixes the reference image as
                            // a copy of the current source image at its current frame.
                            if (this._referenceImage == null)
                            {
                                this._referenceImage = this.CopyImage(this._sourceSeries[this._currentImageIdx]);
                            }

                            if (this._normalDiameterAnnotation == null)
                            {
                                // The cast relies on EnterState having selected the
                                // length-measurement tool. Setting DrawLength to false hides the
                                // line's own length label while the user draws.
                                this._normalDiameterAnnotation = (AnnotationMeasureLength)this._imageControl.ImageView.AnnotationInProgress;
                                this._normalDiameterAnnotation.DrawLength = false;

                                // Frame changes are blocked once the normal diameter exists,
                                // because every measurement must lie on the reference frame.
                                this.prevFrameButton.Enabled = false;
                                this.nextFrameButton.Enabled = false;
                            }
                            break;
                        case State.MinimumDiameter:
                            if (this._minimumDiameterAnnotation == null)
                            {
                                this._minimumDiameterAnnotation = (AnnotationMeasureLength)this._imageControl.ImageView.AnnotationInProgress;
                                this._minimumDiameterAnnotation.DrawLength = false;
                            }
                            break;
                        case State.LesionLength:
                            if (this._lesionLengthAnnotation == null)
                            {
                                this._lesionLengthAnnotation = (AnnotationMeasureLength)this._imageControl.ImageView.AnnotationInProgress;
                                this._lesionLengthAnnotation.DrawLength = false;
                            }
                            break;
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// When the drag ends, Next is enabled only if the current step's annotation was captured
        /// and reports Complete.
        /// </summary>
        private void OnDragOpEnded(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
        {
            if (this._state == State.Results)
                return;

            ImageControl.ImageDragMode dragMode = (ImageControl.ImageDragMode)e.Mode;
            switch (dragMode)
            {
                case ImageControl.ImageDragMode.ANNOTATE_MEASURE:
                    CommandProcessor.AnnotateMeasure(this._imageControl, e, CommandProcessor.DragSubOp.DragEnd);
                    switch (this._state)
                    {
                        case State.NormalDiameter:
                            this.nextButton.Enabled = this._normalDiameterAnnotation != null && this._normalDiameterAnnotation.Complete;
                            break;
                        case State.MinimumDiameter:
                            this.nextButton.Enabled = this._minimumDiameterAnnotation != null && this._minimumDiameterAnnotation.Complete;
                            break;
                        case State.LesionLength:
                            this.nextButton.Enabled = this._lesionLengthAnnotation != null && this._lesionLengthAnnotation.Complete;
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Shows the frame buttons only for images with more than one frame, and enables each one
        /// according to the current position. For example, with 10 frames at frame 9, Next frame is
        /// disabled and Previous frame is enabled.
        /// </summary>
        private void SetActiveDocument(DicomDocument document)
        {
            this._imageControl.Document = document;

            var iCount = this._imageControl.ImageView.DicomImage.NumFrames;
            if (iCount > 1)
            {
                this.prevFrameButton.Visible = nextFrameButton.Visible = true;

                if (this._imageControl.ImageView.FrameNumber >= iCount - 1)
                {
                    this.nextFrameButton.Enabled = false;
                }
                else
                {
                    this.nextFrameButton.Enabled = true;
                }

                if (this._imageControl.ImageView.FrameNumber <= 0)
                {
                    this.prevFrameButton.Enabled = false;
                }
                else
                {
                    this.prevFrameButton.Enabled = true;
                }
            }
            else
            {
                this.nextFrameButton.Enabled = nextFrameButton.Visible = false;
                this.prevFrameButton.Enabled = prevFrameButton.Visible = false;
            }
        }

        /// <summary>
        /// Rapid scroll moves within the frames of a multi-frame image and crosses to a
        /// neighbouring image only at either end. For example, at frame 4 of 5 with +1, frame 5 is
        /// out of range, so the next image is shown. A non-DICOM document always changes image.
        /// </summary>
        private void ChangeFrameOrImage(int change)
        {
            DicomImageDocumentViewModel dicomDoc = this._imageControl.Document as DicomImageDocumentViewModel;
            if (dicomDoc != null)
            {
                int newFrame = dicomDoc.CurrentFrame + change;
                if (newFrame <= dicomDoc.NumFrames - 1 && newFrame >= 0)
                {
                    this.ChangeFrame(change);
                    return;
                }
            }
            this.ChangeImage(change);
        }

        /// <summary>
        /// Wraps at both ends. With 3 images, index 2 + 1 goes to 0 and index 0 - 1 goes to 2. Any
        /// overshoot goes to the first or last image rather than wrapping by the remainder.
        /// </summary>
        private void ChangeImage(int change)
        {
            _currentImageIdx += change;

            if (_currentImageIdx >= _sourceSeries.ImageCount)
                _currentImageIdx = 0;

            if (_currentImageIdx < 0)
                _currentImageIdx = _sourceSeries.ImageCount - 1;

            SetActiveDocument(_sourceSeries[_currentImageIdx]);
        }

        /// <summary>
        /// Limits the new frame to 0..NumFrames-1, disables a button when a limit is reached, and
        /// enables it again when the frame is away from that limit. For example, with 5 frames at
        /// frame 3 and +1, frame 4 is kept, Next frame is disabled and Previous frame is enabled.
        /// </summary>
        private void ChangeFrame(int change)
        {
            DicomImageDocumentViewModel dicomDoc = this._imageControl.Document as DicomImageDocumentViewModel;
            if (dicomDoc != null)
            {
                int newFrame = dicomDoc.CurrentFrame + change;
                if (newFrame >= dicomDoc.NumFrames - 1)
                {
                    this.nextFrameButton.Enabled = false;
                    newFrame = dicomDoc.NumFrames - 1;
                }
                if (newFrame <= 0)
                {
                    this.prevFrameButton.Enabled = false;
                    newFrame = 0;
                }

                dicomDoc.SetFrame(newFrame);
                // The ImageView is assigned again so the control displays the view for the newly
                // selected frame.
                this._imageControl.ImageView = ((ImageDocumentViewModel)this._imageControl.Document).ImageView;

                if (newFrame > 0)
                {
                    this.prevFrameButton.Enabled = true;
                }

                if (newFrame < dicomDoc.NumFrames - 1)
                {
                    this.nextFrameButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Stores the step and then sets the tool, the instructions and the buttons for it. Each
        /// measurement step returns the display to the reference image and frame and restores
        /// Annotation.StartDate from the existing line, or uses now. Results hands over to
        /// ShowResults.
        /// </summary>
        private void EnterState(State state)
        {
            this._state = state;
            switch (state)
            {
                case State.NormalDiameter:
                    CommandProcessor.StudyForm_MeasureLength(null);
                    this.instructionsLabel.Text = Strings.R_QCAForm0005;
                    this.eraseButton.Enabled = true;
                    // Moving to another image is allowed only before the first line fixes the
                    // reference image.
                    this._prevImageBtn.Enabled = this._referenceImage == null;
                    this._nextImageBtn.Enabled = this._referenceImage == null;
                    this.backButton.Enabled = false;
                    this.nextButton.Enabled = this._normalDiameterAnnotation != null && this._normalDiameterAnnotation.Complete;

                    if (this._referenceImage != null)
                    {
                        // Finds the reference image by SOP instance UID and puts its frame back in
                        // place. After Back or Next, the user then sees the frame the lines were
                        // drawn on.
                        this._currentImageIdx = GetIndexFromReference(this._sourceSeries.GetImageList(), this._referenceImage);
                        if (this._sourceSeries[this._currentImageIdx] is ICineable)
                        {
                            (this._sourceSeries[this._currentImageIdx] as ICineable).SetFrame(this._referenceImage.ImageView.FrameNumber);
                        }
                        SetActiveDocument(this._sourceSeries[this._currentImageIdx]);
                    }

                    if (this._normalDiameterAnnotation != null)
                    {
                        Annotation.StartDate = this._normalDiameterAnnotation.CreationTime;
                    }
                    else
                    {
                        Annotation.StartDate = DateTime.Now;
                    }
                    this._imageControl.Refresh();
                    break;
                case State.MinimumDiameter:
                    CommandProcessor.StudyForm_MeasureLength(null);
                    this.instructionsLabel.Text = Strings.R_QCAForm0006;
                    this.eraseButton.Enabled = true;
                    // Chained assignments disable image and frame navigation together in the later
                    // steps.
                    this._prevImageBtn.Enabled = this.prevFrameButton.Enabled = false;
                    this._nextImageBtn.Enabled = this.nextFrameButton.Enabled = false;
                    this.backButton.Enabled = true;
                    this.nextButton.Enabled = this._minimumDiameterAnnotation != null && this._minimumDiameterAnnotation.Complete;
                    this.nextButton.Text = Strings.R_QCAForm0007;

                    if (this._referenceImage != null)
                    {
                        this._currentImageIdx = GetIndexFromReference(this._sourceSeries.GetImageList(), this._referenceImage);
                        if (this._sourceSeries[this._currentImageIdx] is ICineable)
                        {
                            (this._sourceSeries[this._currentImageIdx] as ICineable).SetFrame(this._referenceImage.ImageView.FrameNumber);
                        }
                        // The document is set directly rather than through SetActiveDocument, so
                        // the frame buttons stay disabled as set above.
                        this._imageControl.Document = this._sourceSeries[this._currentImageIdx];
                    }

                    // Returning here from Results discards the results series, and the next
                    // Results step builds a fresh one.
                    if (this._newSeries != null)
                    {
                        this._newSeries.Dispose();
                        this._newSeries = null;
                        this._newImage = null;
                    }

                    if (this._minimumDiameterAnnotation != null)
                    {
                        Annotation.StartDate = this._minimumDiameterAnnotation.CreationTime;
                    }
                    else
                    {
                        Annotation.StartDate = DateTime.Now;
                    }
                    this._imageControl.Refresh();
                    break;
                case State.LesionLength:
                    CommandProcessor.StudyForm_MeasureLength(null);
                    this.instructionsLabel.Text = Strings.R_QCAForm0008;
                    this.eraseButton.Enabled = true;
                    this._prevImageBtn.Enabled = this.prevFrameButton.Enabled = false;
                    this._nextImageBtn.Enabled = this.nextFrameButton.Enabled = false;
                    this.backButton.Enabled = true;
                    this.nextButton.Enabled = this._lesionLengthAnnotation != null && this._lesionLengthAnnotation.Complete;
                    this.nextButton.Text = Strings.R_QCAForm0007;

                    if (this._referenceImage != null)
                    {
                        this._currentImageIdx = GetIndexFromReference(this._sourceSeries.GetImageList(), this._referenceImage);
                        if (this._sourceSeries[this._currentImageIdx] is ICineable)
                        {
                            (this._sourceSeries[this._currentImageIdx] as ICineable).SetFrame(this._referenceImage.ImageView.FrameNumber);
                        }
                        this._imageControl.Document = this._sourceSeries[this._currentImageIdx];
                    }

                    if (this._newSeries != null)
                    {
                        this._newSeries.Dispose();
                        this._newSeries = null;
                        this._newImage = null;
                    }

                    if (this._lesionLengthAnnotation != null)
                    {
                        Annotation.StartDate = this._lesionLengthAnnotation.CreationTime;
                    }
                    else
                    {
                        Annotation.StartDate = DateTime.Now;
                    }
                    this._imageControl.Refresh();
                    break;
                // Switches off the measuring tool and shows a wait cursor while the image is
                // built. The finally block restores the cursor even if ShowResults throws.
                case State.Results:
                    CommandProcessor.StudyForm_ResetCursor(null);
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        this.instructionsLabel.Text = Strings.R_QCAForm0009;
                        this.eraseButton.Enabled = false;
                        this._prevImageBtn.Enabled = false;
                        this._prevImageBtn.Enabled = false;
                        this.backButton.Enabled = true;
                        this.nextButton.Enabled = true;
                        this.nextButton.Text = Strings.R_QCAForm0010;

                        ShowResults();
                    }
                    finally
                    {
                        this.Cursor = Cursors.Default;
                    }

                    break;
            }
        }

        /// <summary>
        /// Linear search that returns the first index whose SOP instance UID equals the
        /// reference's, or -1 when none matches.
        /// </summary>
        private int GetIndexFromReference(ImageDocumentViewModel[] array, ImageDocumentViewModel reference)
        {
            int index = -1;

            for (int i = 0; i < array.Length; ++i)
            {
                if (array[i].DocumentData.SOPInstanceUID.Equals(reference.DocumentData.SOPInstanceUID))
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Without regional calibration, every line is valid. With it, both endpoints must fall in
        /// the same calibration region object, and that region must have a known unit other than
        /// percent on both axes. The method reads _referenceImage, so it must run after the first
        /// measurement.
        /// </summary>
        private bool IsValidMeasurement(AnnotationMeasureLength measurement)
        {
            if (this._referenceImage.ImageView.DicomImage.HasRegionalCalibration)
            {
                RegionalCalibration regionX = this._referenceImage.ImageView.DicomImage.GetRegionalCalibration(measurement.StartPoint);
                RegionalCalibration regionY = this._referenceImage.ImageView.DicomImage.GetRegionalCalibration(measurement.EndPoint);

                if (!ReferenceEquals(regionX, regionY))
                {
                    return false;
                }
                else
                {
                    if (regionX.UnitTypeX == UnitType.Unknown
                        || regionX.UnitTypeX == UnitType.Percent
                        || regionX.UnitTypeY == UnitType.Unknown
                        || regionX.UnitTypeY == UnitType.Percent)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Replaces any earlier results, computes stenosis, builds a new DICOM dataset from the
        /// reference image and draws a table, a thumbnail and a caption into a bitmap. It then
        /// writes the bitmap in as frame 0 of a new one-image series and displays it.
        /// </summary>
        private void ShowResults()
        {
            this.ClearResults();

            QCAForm.StenosisResults results;

            // Length gives the measured length of each line, and these values are used when units
            // are shown.
            double normalDiameter = this._normalDiameterAnnotation.Length;
            double minimumDiameter = this._minimumDiameterAnnotation.Length;

            // If any line fails the calibration check, the user is told and every result is built
            // from zeros.
            if ((this.IsValidMeasurement(this._normalDiameterAnnotation)
                && this.IsValidMeasurement(this._minimumDiameterAnnotation)
                && this.IsValidMeasurement(this._lesionLengthAnnotation)) == false)
            {
                MessageBox.Show(this, Strings.InvalidMeasurements, Strings.CalculationFailedDueToCalibrationRegions);
                results = new StenosisResults(0, 0, 0);
            }
            else
            {
                // Without units, each diameter becomes the pixel distance between its endpoints.
                // For example, (0,0) to (3,4) gives 5. The percentage is a ratio, so the unit
                // cancels out.
                if (this._showUnits == false)
                {
                    PointF p1 = this._normalDiameterAnnotation.StartPoint;
                    PointF p2 = this._normalDiameterAnnotation.EndPoint;

                    double dx = p1.X - p2.X;
                    double dy = p1.Y - p2.Y;
                    normalDiameter = Math.Sqrt(dx * dx + dy * dy);

                    p1 = this._minimumDiameterAnnotation.StartPoint;
                    p2 = this._minimumDiameterAnnotation.EndPoint;
                    dx = p1.X - p2.X;
                    dy = p1.Y - p2.Y;
                    minimumDiameter = Math.Sqrt(dx * dx + dy * dy);
                }

                double totalLength = this._lesionLengthAnnotation.Length;

                results = new StenosisResults(normalDiameter, minimumDiameter, totalLength);
            }

            // Clones the reference file's meta elements and dataset and writes them as explicit VR
            // little endian. Pixel data, photometric interpretation and frame count are removed
            // because the bitmap supplies them later.
            var displayset = new Meltavex.Common.DicomData.DicomFile();
            displayset.MetaData.BaseElementList = this._referenceImage.ImageView.DicomImage.Model.DicomFile.MetaData.BaseElementList.Clone();
            displayset.MetaData.Tsn = Meltavex.Common.DicomData.WellKnownTSNs.ExplicitVrLittleEndian;
            displayset.DataSet = this._referenceImage.ImageView.DicomImage.Model.DicomFile.DataSet.Clone();

            displayset.DataSet.Remove(Meltavex.Common.DicomData.VrDictionary.Tags.PixelData);
            displayset.DataSet.Remove(Meltavex.Common.DicomData.VrDictionary.Tags.PhotometricInterpretation);
            displayset.DataSet.Remove(Meltavex.Common.DicomData.VrDictionary.Tags.NumberOfFrames);

            // A newly generated SOP instance UID keeps the result distinct from the image it was
            // cloned from.
            new Meltavex.Common.DicomData.MeltavexIODs.NRSOPCommonModuleIOD(displayset.DataSet).SOPInstanceUID = Meltavex.Common.DicomData.Uid.Generate(Meltavex.Common.DicomData.DicomData.ImplementationRoot);

            // The new document shares orientation and annotation managers with the reference image
            // and gets a new series UID and instance number 1.
            ImageDicomFileDocumentViewModel newDocument = new ImageDicomFileDocumentViewModel(new ImageDicomFileDocument(displayset));
            newDocument.OrientationManager = this._referenceImage.ImageView.DicomImage.OrientationManager;
            newDocument.AnnotationManager = this._referenceImage.ImageView.DicomImage.AnnotationManager;
            newDocument.SetString(ImageDicomFileDocumentViewModel.Tag.SERIES_INSTANCE_UID, Meltavex.Libraries.Dicom.DicomDataset.GenerateUID());
            newDocument.SetInteger(ImageDicomFileDocumentViewModel.Tag.INSTANCE_NUMBER, 1);

            // Cine, trim, frame-timing and mask tags are removed because the result is one still
            // frame.
            newDocument.Remove(ImageDicomFileDocumentViewModel.Tag.RECOMMENDED_DISPLAY_FRAME_RATE);
            newDocument.Remove(ImageDicomFileDocumentViewModel.Tag.START_TRIM);
            newDocument.Remove(ImageDicomFileDocumentViewModel.Tag.STOP_TRIM);
            newDocument.Remove(ImageDicomFileDocumentViewModel.Tag.CINE_RATE);
            newDocument.Remove(ImageDicomFileDocumentViewModel.Tag.FRAME_TIME);
            newDocument.Remove(ImageDicomFileDocumentViewModel.Tag.FRAME_TIME_VECTOR);
            newDocument.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_SUBTRACTION_SEQUENCE);
            newDocument.Remove(ImageDicomFileDocumentViewModel.Tag.RECOMMENDED_VIEWING_MODE);
            newDocument.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_OPERATION);
            newDocument.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_FRAME_NUMBERS);
            newDocument.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_SUB_PIXEL_SHIFT);

            // Appends a fixed suffix to the original series description.
            String description = newDocument.GetString(ImageDicomFileDocumentViewModel.Tag.SERIES_DESCRIPTION);
            newDocument.SetString(ImageDicomFileDocumentViewModel.Tag.SERIES_DESCRIPTION, description + Strings.QCAForm0005);

            // Wraps the new document in its own display set and in an image view model at frame 0,
            // carrying over window, level and inversion from the reference image.
            this._newSeries = new DisplaySetDocumentViewModel(this._sourceSeries.Parent, new Meltavex.Libraries.Dicom.DicomFile(newDocument.Model.DicomFile, Meltavex.Dicom.RequiredTags.None, false, false), true);
            this._newImage = new ImageDocumentViewModel(this._newSeries, newDocument, 0);

            this._newImage.ImageView.WindowCenter = this._referenceImage.ImageView.WindowCenter;
            this._newImage.ImageView.WindowWidth = this._referenceImage.ImageView.WindowWidth;
            this._newImage.ImageView.Inverted = this._referenceImage.ImageView.Inverted;

            //Set measurement annotation start time
            Annotation.StartDate = this.startTime;

            // Each GDI object is released by its own using block once drawing ends, while the
            // bitmap stays alive until its pixels have been copied into the document.
            using (Bitmap bmp = new Bitmap(RESULTS_IMAGE_WIDTH, RESULTS_IMAGE_WIDTH, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                using (Brush backgroundBrush = new SolidBrush(Color.Black))
                {
                    using (Brush foregroundBrush = new SolidBrush(Color.White))
                    {
                        using (Pen foregroundPen = new Pen(foregroundBrush, 2))
                        {
                            using (Font parentFont = new Font("Arial", 20))
                            {
                                using (Font headerFont = new System.Drawing.Font("Arial", 26, FontStyle.Underline))
                                {
                                    using (Graphics g = Graphics.FromImage(bmp))
                                    {
                                        g.FillRectangle(backgroundBrush, 0, 0, RESULTS_IMAGE_WIDTH, RESULTS_IMAGE_WIDTH);

                                        String s = Strings.R_QCAForm0011;
                                        SizeF size = g.MeasureString(s, headerFont);
                                        // The header is centred on x = 512 at y = 25, using the
                                        // measured width of the string.
                                        PointF p = new PointF(512 - (size.Width / 2), (float)25);
                                        g.DrawString(s, headerFont, foregroundBrush, p);

                                        // Table edges: left 128, right 896, top 125 and bottom
                                        // 425.
                                        int left = 128;
                                        int right = left + TABLE_WIDTH;
                                        int top = TABLE_TOP;
                                        int bottom = top + NUM_ROWS * ROW_HEIGHT;

                                        // Draw border
                                        g.DrawLine(foregroundPen, left, (int)(top + ROW_HEIGHT), left, bottom);
                                        g.DrawLine(foregroundPen, (int)(left + LABEL_COLUMN_WIDTH), top, (int)(left + LABEL_COLUMN_WIDTH), bottom);
                                        g.DrawLine(foregroundPen, right, top, right, bottom);

                                        g.DrawLine(foregroundPen, (int)(left + LABEL_COLUMN_WIDTH), top, right, top);

                                        // Draw rows
                                        for (int i = 0, j = (int)(top + ROW_HEIGHT); i < NUM_ROWS; ++i, j += (int)(ROW_HEIGHT))
                                        {
                                            g.DrawLine(foregroundPen, left, j, right, j);
                                        }

                                        // Put text in table cells
                                        Rectangle rect = new Rectangle(left + (int)(LABEL_COLUMN_WIDTH), top, 308, (int)(ROW_HEIGHT));
                                        DrawTextCentered(g, parentFont, foregroundBrush, Strings.R_QCAForm0016, rect);

                                        // Values move down one row at a time (185, 245, 305).
                                        // Without units, these three cells stay empty.
                                        if (_showUnits)
                                        {
                                            rect.Y += (int)ROW_HEIGHT;
                                            DrawTextCentered(g, parentFont, foregroundBrush, _normalDiameterAnnotation.GetText("F3"), rect);

                                            rect.Y += (int)ROW_HEIGHT;
                                            DrawTextCentered(g, parentFont, foregroundBrush, _minimumDiameterAnnotation.GetText("F3"), rect);

                                            rect.Y += (int)ROW_HEIGHT;
                                            DrawTextCentered(g, parentFont, foregroundBrush, _lesionLengthAnnotation.GetText("F3"), rect);
                                        }

                                        // Percent stenosis
                                        rect.Y = (int)(bottom - ROW_HEIGHT);
                                        DrawTextCentered(g, parentFont, foregroundBrush, String.Format(Strings.QCAForm0002, results.PercentStenosis.ToString(Strings.QCAForm0004)), rect);

                                        // The labels are indented to x = 168. The first label's
                                        // top is 125 + 60 + 30 - h/2, which centres it vertically
                                        // in the row spanning 185..245. Each later label moves
                                        // down by 60.
                                        s = Strings.R_QCAForm0012;
                                        size = g.MeasureString(s, parentFont);
                                        left = (int)(left + 40);
                                        top = (int)(top + ROW_HEIGHT + 30 - size.Height / 2);
                                        g.DrawString(s, parentFont, foregroundBrush, left, top);

                                        s = Strings.R_QCAForm0013;
                                        top += ROW_HEIGHT;
                                        g.DrawString(s, parentFont, foregroundBrush, left, top);

                                        s = Strings.R_QCAForm0014;
                                        top += ROW_HEIGHT;
                                        g.DrawString(s, parentFont, foregroundBrush, left, top);

                                        s = Strings.R_QCAForm0015;
                                        top += ROW_HEIGHT;
                                        g.DrawString(s, parentFont, foregroundBrush, left, top);

                                        // The thumbnail occupies the lower half of the bitmap, a
                                        // 512 square from x = 256, which centres it horizontally.
                                        rect = new Rectangle(256, 512, 512, 512);

                                        // The renderer draws straight onto the bitmap's Graphics.
                                        // ScreenSize is taken from the screen the form is on.
                                        GdiGraphicsRenderer renderer = new GdiGraphicsRenderer();
                                        renderer.SetGraphics(g);
                                        renderer.ScreenSize = Screen.FromControl(this).Bounds.Size;
                                        int frame = this._referenceImage.ImageView.FrameNumber;
                                        // A separate view of the reference frame, with the same
                                        // window and level, is fitted into the thumbnail area. The
                                        // image is drawn first and then overlays. The view is
                                        // disposed after drawing.
                                        using (DicomImageView view = this._referenceImage.ImageView.DicomImage.CreateView(frame, false))
                                        {
                                            view.WindowCenter = this._referenceImage.ImageView.WindowCenter;
                                            view.WindowWidth = this._referenceImage.ImageView.WindowWidth;

                                            Rectangle zoomRect;
                                            view.CalculateDestinationClientRect(rect, out zoomRect, new ZoomProperties()
                                            {
                                                Type = Meltavex.Dicom.ZoomType.ToFit
                                            });

                                            view.DrawImage(renderer, zoomRect, null);
                                            view.DrawOverlays(renderer, zoomRect, null, null);
                                        }

                                        // The caption shows the frame number, centred at x = 512
                                        // with its bottom 50 pixels above the bitmap's lower edge.
                                        s = String.Format(Strings.QCAForm0003, frame);
                                        size = g.MeasureString(s, parentFont);
                                        p = new PointF(512 - (size.Width / 2), 1024 - 50 - size.Height);
                                        g.DrawString(s, parentFont, foregroundBrush, p);
                                    }
                                }
                            }
                        }
                    }
                }

                // Undoes annotations on the new image's view for as long as CanUndoAnnotation
                // reports any, before the bitmap becomes its pixels.
                while (this._newImage.ImageView.CanUndoAnnotation())
                {
                    this._newImage.ImageView.UndoAnnotation();
                }

                // Runs inside the bitmap's using block so that the bitmap is still valid while it
                // is copied into frame 0.
                newDocument.SetDicomFromBitmap(0, bmp, true);
            }

            this._newImage.ImageIconMask = ImageIconType.keyImages | ImageIconType.criticalFinding | ImageIconType.TeachingFile;
            this._newSeries.AddImage(this._newImage);

            // Both the image and the series are marked dirty, which flags them as changed.
            this._newImage.IsDirty = true;
            this._newSeries.IsDirty = true;

            // The source rectangle covers the whole 1024 square and is zoomed to fit. It is then
            // shown in the control and the view is reset.
            this._newImage.ImageView.SourceRect = new Rectangle(0, 0, RESULTS_IMAGE_WIDTH, RESULTS_IMAGE_WIDTH);
            this._newImage.ImageView.SetZoom(Meltavex.Dicom.ZoomType.ToFit, 1, this._newImage.ImageView.ZoomCenter);

            this.SetActiveDocument(this._newImage);

            this._imageControl.ImageView.Reset();
        }

        /// <summary>
        /// Centres the measured string in the rectangle. For example, in the cell (588, 125, 308,
        /// 60), text of size 100×30 starts at x = 588 + 154 - 50 = 692 and y = 125 + 30 - 15 = 140.
        /// </summary>
        private void DrawTextCentered(Graphics g, Font f, Brush b, string str, Rectangle rect)
        {
            SizeF size = g.MeasureString(str, f);
            g.DrawString(str, f, b, rect.X + rect.Width / 2 - size.Width / 2, rect.Y + rect.Height / 2 - size.Height / 2);
        }

        /// <summary>
        /// Holds the three inputs and the derived percentage. Only PercentStenosis is read in this
        /// file.
        /// </summary>
        private class StenosisResults
        {
            public double NormalDiameter;
            public double MinimumDiameter;
            public double LesionLength;
            public double PercentStenosis;

            public StenosisResults(double normalDiameter, double minimumDiameter, double lesionLength)
            {
                this.NormalDiameter = normalDiameter;
                this.MinimumDiameter = minimumDiameter;
                this.LesionLength = lesionLength;
                // Percent stenosis is the fraction by which the minimum diameter falls short of
                // the normal one. For example, normal 4.0 and minimum 1.0 give (3/4) × 100 = 75.
                // With zero inputs, the double division gives NaN instead of throwing.
                this.PercentStenosis = ((normalDiameter - minimumDiameter) / normalDiameter) * 100;
            }
        }
    }
}
