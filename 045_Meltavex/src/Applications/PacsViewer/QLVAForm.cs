/*
 * Lets the user trace an outline on a systolic image and then on a diastolic image taken from a
 * copy of a series, estimates a volume for each outline, and reports stroke volume and ejection
 * fraction. The State enum drives the wizard: EnterState sets the buttons and instructions for
 * each step, while Next and Back move the state one step at a time. Drag events from the embedded
 * image control scroll through frames and images, or feed the pen annotation whose points and
 * image copy are kept for each phase. On reaching Results, ShowResults draws a report bitmap and
 * turns it into a new one-image series. After OK, that series is exposed through NewSeries and is
 * not disposed when the form closes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerDicomImaging;
using Annotation = Meltavex.Pacs.ViewerDicomImaging.Annotation;
using AnnotationPen = Meltavex.Pacs.ViewerDicomImaging.AnnotationPen;
using Meltavex.Pacs.Documents;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.Libraries.DicomControls;
using Meltavex.Dicom;
using Meltavex.Common.DicomData;
using Meltavex.Libraries.Dicom;
using Meltavex.Common.ComponentModel;
using Meltavex.Interfaces;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.Dialogs;

namespace Meltavex.Applications.PacsViewer
{
    using DicomImageView = Meltavex.Pacs.ViewerDicomImaging.DicomImageView;
    using GdiGraphicsRenderer = Meltavex.Pacs.ViewerDicomImaging.GdiGraphicsRenderer;
    using ZoomProperties = Meltavex.Pacs.ViewerDicomImaging.ZoomProperties;
    using RegionalCalibration = Meltavex.Pacs.ViewerDicomImaging.RegionalCalibration;
    using UnitType = Meltavex.Pacs.ViewerDicomImaging.UnitType;

   public class QLVAForm : ViewerChildWindow
   {
      /// <summary>
      /// Side length, in pixels, of the square report bitmap; the bottom half holds two 512-pixel
      /// image panes.
      /// </summary>
      private const int RESULTS_IMAGE_WIDTH = 1024;
      /// <summary>
      /// Full table width of 768 pixels, so the table spans x = 128 to 896 on the 1024-pixel
      /// canvas.
      /// </summary>
      private const int TABLE_WIDTH = 3 * 256;
      private const int TABLE_TOP = 125;
      /// <summary>
      /// Width of the label column; the value column therefore starts at x = 128 + 460 = 588 and is
      /// 308 pixels wide.
      /// </summary>
      private const int LABEL_COLUMN_WIDTH = 460;
      private const int ROW_HEIGHT = 60;
      /// <summary>
      /// Number of horizontal rule lines below the header edge, which gives a header row plus four
      /// data rows.
      /// </summary>
      private const int NUM_ROWS = 5;

      /// <summary>
      /// Working series built from copies of the caller's images; the pen draws on these, and
      /// OnClosed disposes them.
      /// </summary>
      private DisplaySetDocumentViewModel _sourceSeries;
      private DisplaySetDocumentViewModel _newSeries;
      private ImageDocumentViewModel _newImage;
      /// <summary>
      /// Cleared only when the user confirms on the Results step, so that OnClosed leaves the
      /// generated series to the caller.
      /// </summary>
      private bool _disposeNewSeries = true;
      /// <summary>
      /// Long-axis endpoints found by CalculateAxis for the systolic and diastolic outlines,
      /// written during ShowResults.
      /// </summary>
      private PointF _sAxisPt1;
      private PointF _sAxisPt2;
      private PointF _dAxisPt1;
      private PointF _dAxisPt2;
      /// <summary>
      /// True when the first image has pixel spacing, calibration or regional calibration; it
      /// selects real units over pixel counts.
      /// </summary>
      private bool _showUnits;

      private int _currentImageIdx;

      /// <summary>
      /// Vertical drag distance accumulated during rapid scroll until it passes the preference
      /// threshold.
      /// </summary>
      private int dragDelta;

      private ImageControl _imageControl;
      private State _state;
      /// <summary>
      /// Copies of the image on which each phase's outline was drawn, taken on the first pen move;
      /// they record which image and frame to return to and which to render in the report.
      /// </summary>
      private ImageDocumentViewModel _systolicImage;
      private ImageDocumentViewModel _diastolicImage;
      private AnnotationPen _systolicAnnotation;
      private AnnotationPen _diastolicAnnotation;

      /// <summary>
      /// Converts the two volumes and derives the stroke volume and ejection fraction. Example:
      /// 40000 and 100000 become 40 and 100, stroke 60, fraction 0.6.
      /// </summary>
      private class EjectionResults
      {
         public double SystolicVolume;
         public double DiastolicVolume;
         public double StrokeVolume;
         public double EjectionFraction;

         public EjectionResults(double systolicVolume, double diastolicVolume)
         {
            // Division by 1000 turns cubic millimetres into millilitres when calibrated units are
            // in use; without units the values are scaled pixel counts and only the ratio is
            // shown.
            SystolicVolume = systolicVolume / 1000;
            DiastolicVolume = diastolicVolume / 1000;
            StrokeVolume = DiastolicVolume - SystolicVolume;
            // Ejection fraction is a ratio of the diastolic volume, so the scaling by 1000 cancels
            // out and the value holds with or without units.
            EjectionFraction = StrokeVolume / DiastolicVolume;
         }
      }

      #region Constructors

      /// <summary>
      /// Parameterless form for the designer only; at run time it throws, and callers must use the
      /// series constructor.
      /// </summary>
      public QLVAForm()
      {
         if (!this.DesignMode)
         {
            throw new NotSupportedException(Strings.QLVAForm0001);
         }

         InitializeComponent();
      }

      /// <summary>
      /// Builds the working copy of the series, hosts the image control, shows the first visible
      /// image and starts on the systolic step.
      /// </summary>
      public QLVAForm(DisplaySetDocumentViewModel sourceSeries, Form parent, IDialogPreferenceProvider prefProvider)
         : base(parent, prefProvider)
      {
         InitializeComponent();

         // All later indexing, annotation and disposal uses this copy rather than the caller's
         // series.
         _sourceSeries = MakeCopyOfSourceSeries(sourceSeries);

         _imageControl = RenderingProviders.CreateImageControl();
         _imageControl.Dock = DockStyle.Fill;
         imagePanel.Controls.Add(_imageControl);
         // The three drag events are the only route by which pen outlines and rapid scrolling
         // reach this form.
         _imageControl.DragOpBeginning += OnDragOpBeginning;
         _imageControl.DragOpPerformed += OnDragOpPerformed;
         _imageControl.DragOpEnded += OnDragOpEnded;

         // The index comes from the caller's series; it is used on the copy, which holds the
         // images in the same order.
         _currentImageIdx = sourceSeries.FirstVisibleImageIdx;
         SetActiveDocument(_sourceSeries[_currentImageIdx]);

         // Must follow SetActiveDocument, because EnterState reads and sets controls that depend
         // on the active document.
         EnterState(State.Systolic);

         // Only image 0 is checked, so the whole series is treated as calibrated or uncalibrated
         // together.
         _showUnits = _sourceSeries[0].ImageView.DicomImage.HasPixelSpacing
                      || _sourceSeries[0].ImageView.DicomImage.HasBeenCalibrated
                      || _sourceSeries[0].ImageView.DicomImage.HasRegionalCalibration;
      }
      #endregion

      #region Properties

      public DisplaySetDocumentViewModel SourceSeries
      {
         get
         {
            return _sourceSeries;
         }
      }

      public DisplaySetDocumentViewModel NewSeries
      {
         get
         {
            return _newSeries;
         }
      }

      #endregion

      /// <summary>
      /// Creates a loaded display set that shares the source's document data and parent but holds a
      /// fresh view model for every image, each kept on its current frame.
      /// </summary>
      private DisplaySetDocumentViewModel MakeCopyOfSourceSeries(DisplaySetDocumentViewModel sourceSeries)
      {
         DisplaySetDocumentViewModel series = new DisplaySetDocumentViewModel(sourceSeries.DocumentData, sourceSeries.Parent);
         series.AnnotationReferencesProvider = sourceSeries.AnnotationReferencesProvider;
         // Makes the copy compute its own window and level settings rather than relying on a
         // controller.
         series.SetShouldCalculateWindowLevelWithoutController(true);
         foreach (ImageDocumentViewModel imageDoc in sourceSeries)
         {
            ImageDocumentViewModel newImageDoc = CopyImage(imageDoc);
            series.AddImage(newImageDoc);
         }
         series.State = DocumentState.Loaded;
         return series;
      }

      /// <summary>
      /// Copies one image view model and keeps the frame it currently shows, so the pen draws on
      /// the frame the user was viewing.
      /// </summary>
      private ImageDocumentViewModel CopyImage(ImageDocumentViewModel imageDoc)
      {
         ImageDocumentViewModel newImageDoc = null;

         if (imageDoc is DicomImageDocumentViewModel)
         {
            DicomImageDocumentViewModel doc = new DicomImageDocumentViewModel(imageDoc as DicomImageDocumentViewModel);
            doc.SetFrame(imageDoc.ImageView.FrameNumber);
            newImageDoc = doc;
         }
         else
         {
            newImageDoc = new ImageDocumentViewModel(imageDoc, imageDoc.ImageView.FrameNumber);
         }

         // The copy reuses the original's view settings provider so that it displays the same way.
         newImageDoc.ImageViewSettingsProvider = imageDoc.ImageViewSettingsProvider;

         return newImageDoc;
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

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
      /// Designer-built layout: Enter triggers Next through AcceptButton, and Escape or Cancel
      /// closes the form with DialogResult.Cancel.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QLVAForm));
         this.instructionsLabel = new System.Windows.Forms.Label();
         this.nextButton = new System.Windows.Forms.Button();
         this.backButton = new System.Windows.Forms.Button();
         this.navigationPanel = new System.Windows.Forms.Panel();
         this.cancelButton = new System.Windows.Forms.Button();
         this.buttonPanel = new System.Windows.Forms.Panel();
         this._navigationPanel = new System.Windows.Forms.FlowLayoutPanel();
         this.prevFrameButton = new System.Windows.Forms.Button();
         this.nextFrameButton = new System.Windows.Forms.Button();
         this._prevImageBtn = new System.Windows.Forms.Button();
         this._nextImageBtn = new System.Windows.Forms.Button();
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
         this._navigationPanel.Controls.Add(this.prevFrameButton);
         this._navigationPanel.Controls.Add(this.nextFrameButton);
         this._navigationPanel.Name = "_navigationPanel";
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
         // _prevImageBtn
         // 
         resources.ApplyResources(this._prevImageBtn, "_prevImageBtn");
         this._prevImageBtn.Name = "_prevImageBtn";
         this.toolTip.SetToolTip(this._prevImageBtn, resources.GetString("_prevImageBtn.ToolTip"));
         this._prevImageBtn.UseVisualStyleBackColor = true;
         this._prevImageBtn.Click += new System.EventHandler(this.OnPrevImageClicked);
         // 
         // _nextImageBtn
         // 
         resources.ApplyResources(this._nextImageBtn, "_nextImageBtn");
         this._nextImageBtn.Name = "_nextImageBtn";
         this.toolTip.SetToolTip(this._nextImageBtn, resources.GetString("_nextImageBtn.ToolTip"));
         this._nextImageBtn.UseVisualStyleBackColor = true;
         this._nextImageBtn.Click += new System.EventHandler(this.OnNextImageClicked);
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
         // QLVAForm
         // 
         this.AcceptButton = this.nextButton;
         resources.ApplyResources(this, "$this");
         this.CancelButton = this.cancelButton;
         this.Controls.Add(this.imagePanel);
         this.Controls.Add(this.buttonPanel);
         this.Controls.Add(this.navigationPanel);
         this.Controls.Add(this.instructionsLabel);
         this.MinimizeBox = false;
         this.Name = "QLVAForm";
         this.navigationPanel.ResumeLayout(false);
         this.buttonPanel.ResumeLayout(false);
         this._navigationPanel.ResumeLayout(false);
         this.ResumeLayout(false);
      }

      /// <summary>
      /// Removes the systolic outline by undoing the last annotation on the saved image's view,
      /// then disposes that copy; both fields end up null even when nothing was stored.
      /// </summary>
      private void ClearSystolicAnnotation()
      {
         if (_systolicImage != null)
         {
            if (_systolicAnnotation != null)
            {
               _systolicImage.ImageView.UndoAnnotation();
            }
            _systolicImage.Dispose();
         }
         _systolicImage = null;
         _systolicAnnotation = null;
      }

      /// <summary>
      /// Diastolic counterpart of ClearSystolicAnnotation, with the same undo, dispose and reset
      /// steps.
      /// </summary>
      private void ClearDiastolicAnnotation()
      {
         if (_diastolicImage != null)
         {
            if (_diastolicAnnotation != null)
            {
               _diastolicImage.ImageView.UndoAnnotation();
            }
            _diastolicImage.Dispose();
         }

         _diastolicImage = null;
         _diastolicAnnotation = null;
      }

      /// <summary>
      /// Disposes any previously generated report series, so a repeat visit to Results starts again
      /// and stale output is never left behind.
      /// </summary>
      private void ClearResults()
      {
         if (_newSeries != null)
         {
            _newSeries.Dispose();
            _newSeries = null;
            _newImage = null;
         }
      }

      protected override void OnLoad(EventArgs e)
      {
         base.OnLoad(e);

         // Paired with the reset to DateTime.MinValue in OnClosed.
         Annotation.StartDate = DateTime.Now;
      }

      /// <summary>
      /// Clears both outlines before disposing the working series; the generated series is disposed
      /// only if the user did not confirm it.
      /// </summary>
      protected override void OnClosed(EventArgs e)
      {
         Annotation.StartDate = DateTime.MinValue;

         ClearSystolicAnnotation();
         ClearDiastolicAnnotation();

         CommandProcessor.StudyForm_ResetCursor(null);
         base.OnClosed(e);
         _sourceSeries.Dispose();

         if (_disposeNewSeries)
         {
            ClearResults();
         }
         _sourceSeries = null;
      }

      /// <summary>
      /// Erases only the outline of the current step and disables Next until a new outline with
      /// enough points is drawn.
      /// </summary>
      private void OnEraseButtonClicked(object sender, System.EventArgs e)
      {
         switch (_state)
         {
            case State.Systolic:
               ClearSystolicAnnotation();
               break;
            case State.Diastolic:
               ClearDiastolicAnnotation();
               break;
         }
         nextButton.Enabled = false;
      }

      private void OnPrevFrameClicked(object sender, EventArgs e)
      {
         ChangeFrame(-1);
      }

      private void OnNextFrameClicked(object sender, EventArgs e)
      {
         ChangeFrame(1);
      }

      private void OnPrevImageClicked(object sender, EventArgs e)
      {
         ChangeImage(-1);
      }

      private void OnNextImageClicked(object sender, EventArgs e)
      {
         ChangeImage(1);
      }

      private void OnBackClicked(object sender, System.EventArgs e)
      {
         // Back is disabled on the Systolic step, so subtracting one never goes below the first
         // enum value.
         EnterState(_state - 1);
      }

      /// <summary>
      /// On Results, Next acts as finish: the generated series is kept and the dialog closes with
      /// OK; otherwise it advances one step.
      /// </summary>
      private void OnNextClicked(object sender, System.EventArgs e)
      {
         if (_state == State.Results)
         {
            _disposeNewSeries = false;
            base.DialogResult = DialogResult.OK;
         }
         else
         {
            EnterState(_state + 1);
         }
      }

      /// <summary>
      /// At the start of a drag, rapid scroll resets its accumulator; a pen drag first erases the
      /// step's outline so that each stroke starts a new one.
      /// </summary>
      private void OnDragOpBeginning(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
      {
         if (_state == State.Results)
         {
            return;
         }
         switch ((ImageControl.ImageDragMode)e.Mode)
         {
            case ImageControl.ImageDragMode.RAPID_SCROLL:
               dragDelta = 0;
               break;
            case ImageControl.ImageDragMode.ANNOTATE_PEN:
               OnEraseButtonClicked(null, null);
               CommandProcessor.AnnotateDragPen(sender, e, CommandProcessor.DragSubOp.DragBegin);
               break;
         }
      }

      /// <summary>
      /// Rapid scroll moves one frame or image once the accumulated distance passes the sensitivity
      /// preference; pen moves extend the outline and, on the first move, capture the image copy
      /// and the active pen annotation for the current step.
      /// </summary>
      private void OnDragOpPerformed(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
      {
         if (_state == State.Results)
            return;
         switch ((ImageControl.ImageDragMode)e.Mode)
         {
            case ImageControl.ImageDragMode.RAPID_SCROLL:
               dragDelta += e.Deltas.Y;
               // Example: with a sensitivity of 10, deltas of 4, 4 and 3 add up to 11, which
               // passes the threshold; the sign of the last delta (3) then sets the direction, and
               // the total starts again from 0.
               if (Math.Abs(dragDelta) > App.Instance.Preferences.General.MouseScrollSensitivity)
               {
                  if (e.Deltas.Y > 0)
                  {
                     ChangeFrameOrImage(1);
                  }
                  else if (e.Deltas.Y < 0)
                  {
                     ChangeFrameOrImage(-1);
                  }
                  _imageControl.Refresh();

                  e.SomethingChanged = true;
                  dragDelta = 0;
               }
               break;

            case ImageControl.ImageDragMode.ANNOTATE_PEN:
               e.SomethingChanged = true;

               CommandProcessor.AnnotateDragPen(_imageControl, e, CommandProcessor.DragSubOp.DragMove);
               switch (_state)
               {
                  case State.Systolic:
                     if (_systolicImage == null)
                     {
                        // The copy is taken from the image and frame shown while the outline is
                        // drawn; EnterState later uses it to return to that image.
                        _systolicImage = CopyImage(_sourceSeries[_currentImageIdx]);
                     }
                     if (_systolicAnnotation == null)
                     {
                        // The annotation is fetched once per outline, as the active annotation for
                        // this image's UID and original frame.
                        _systolicAnnotation = (AnnotationPen)_imageControl.ImageView.DicomImage.AnnotationManager.GetActiveAnnotation(_imageControl.ImageView.DicomImage.InstanceUidForAnnotations, _imageControl.ImageView.OriginalFrameNumber);
                     }
                     break;

                  case State.Diastolic:
                     if (_diastolicImage == null)
                     {
                        _diastolicImage = CopyImage(_sourceSeries[_currentImageIdx]);
                     }
                     if (_diastolicAnnotation == null)
                     {
                        _diastolicAnnotation = (AnnotationPen)_imageControl.ImageView.DicomImage.AnnotationManager.GetActiveAnnotation(_imageControl.ImageView.DicomImage.InstanceUidForAnnotations, _imageControl.ImageView.OriginalFrameNumber);
                     }
                     break;
               }
               break;
         }
      }

      /// <summary>
      /// When a pen stroke ends, Next is enabled only if the outline has more than 10 points, which
      /// also ensures CalculateAxis has enough points to use.
      /// </summary>
      private void OnDragOpEnded(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
      {
         if (_state == State.Results)
         {
            return;
         }

         ImageControl.ImageDragMode mode = (ImageControl.ImageDragMode)e.Mode;
         switch (mode)
         {
            case ImageControl.ImageDragMode.ANNOTATE_PEN:
               CommandProcessor.AnnotateDragPen(_imageControl, e, CommandProcessor.DragSubOp.DragEnd);
               switch (_state)
               {
                  case State.Systolic:
                     nextButton.Enabled = (_systolicAnnotation != null) && (_systolicAnnotation.TransformablePoints.Count > 10);
                     break;

                  case State.Diastolic:
                     nextButton.Enabled = (_diastolicAnnotation != null) && (_diastolicAnnotation.TransformablePoints.Count > 10);
                     break;
               }
               break;
         }
      }

      /// <summary>
      /// Shows a document and sets the frame buttons. They are hidden for single-frame images;
      /// otherwise each is disabled at its end of the range. Example: with 30 frames, frame 29
      /// disables Next Frame.
      /// </summary>
      private void SetActiveDocument(DicomDocument document)
      {
         _imageControl.Document = document;
         int numFrames = _imageControl.ImageView.DicomImage.NumFrames;
         if (numFrames > 1)
         {
            prevFrameButton.Visible = nextFrameButton.Visible = true;
            if (_imageControl.ImageView.FrameNumber >= numFrames - 1)
            {
               nextFrameButton.Enabled = false;
            }
            else
            {
               nextFrameButton.Enabled = true;
            }
            if (_imageControl.ImageView.FrameNumber <= 0)
            {
               prevFrameButton.Enabled = false;
            }
            else
            {
               prevFrameButton.Enabled = true;
            }
         }
         else
         {
            nextFrameButton.Enabled = nextFrameButton.Visible = false;
            prevFrameButton.Enabled = prevFrameButton.Visible = false;
         }
      }

      /// <summary>
      /// Steps within a multi-frame image while the target frame stays in range, and otherwise
      /// moves to the adjacent image. Example: with +1 at frame 29 of 30, the target 30 is out of
      /// range, so ChangeImage(1) runs.
      /// </summary>
      private void ChangeFrameOrImage(int change)
      {
         DicomImageDocumentViewModel cineable = _imageControl.Document as DicomImageDocumentViewModel;
         if (cineable != null)
         {
            int frameNumber = cineable.CurrentFrame + change;

            if ((frameNumber <= cineable.NumFrames - 1) && (frameNumber >= 0))
            {
               ChangeFrame(change);
               return;
            }
         }

         ChangeImage(change);
      }

      /// <summary>
      /// Moves through the working series with wrap-around. Example: with 5 images, index 4 plus 1
      /// becomes 0, and index 0 minus 1 becomes 4.
      /// </summary>
      private void ChangeImage(int change)
      {
         _currentImageIdx += change;

         if (_currentImageIdx >= _sourceSeries.ImageCount)
         {
            _currentImageIdx = 0;
         }

         if (_currentImageIdx < 0)
         {
            _currentImageIdx = _sourceSeries.ImageCount - 1;
         }

         SetActiveDocument(_sourceSeries[_currentImageIdx]);
      }

      /// <summary>
      /// Clamps the new frame to the range 0 to NumFrames − 1, applies it, and reassigns the
      /// control's ImageView so that the new frame is displayed; it does nothing for documents that
      /// are not multi-frame DICOM view models.
      /// </summary>
      private void ChangeFrame(int change)
      {
         DicomImageDocumentViewModel cineable = _imageControl.Document as DicomImageDocumentViewModel;
         if (cineable != null)
         {
            int newFrameNumber = cineable.CurrentFrame + change;

            // Reaching either end disables the matching button here; the checks after SetFrame
            // re-enable whichever direction still has frames.
            if (newFrameNumber >= (cineable.NumFrames - 1))
            {
               nextFrameButton.Enabled = false;
               newFrameNumber = cineable.NumFrames - 1;
            }

            if (newFrameNumber <= 0)
            {
               prevFrameButton.Enabled = false;
               newFrameNumber = 0;
            }

            cineable.SetFrame(newFrameNumber);
            _imageControl.ImageView = ((ImageDocumentViewModel)_imageControl.Document).ImageView;

            if (newFrameNumber > 0)
            {
               prevFrameButton.Enabled = true;
            }
            if (newFrameNumber < (cineable.NumFrames - 1))
            {
               nextFrameButton.Enabled = true;
            }
         }
      }

      /// <summary>
      /// Applies a step's instructions and button states; when returning to a step whose outline
      /// exists, it shows that outline's image and frame again.
      /// </summary>
      private void EnterState(State state)
      {
         _state = state;
         switch (state)
         {
            case State.Systolic:
               CommandProcessor.StudyForm_Pen(null);
               instructionsLabel.Text = Strings.R_QLVAForm0006;
               eraseButton.Enabled = true;
               _prevImageBtn.Enabled = true;
               _nextImageBtn.Enabled = true;
               backButton.Enabled = false;
               nextButton.Enabled = (_systolicAnnotation != null) && (_systolicAnnotation.TransformablePoints.Count > 10);

               if (_systolicImage != null)
               {
                  // The saved copy is matched back to its series position by SOP Instance UID,
                  // because the copy is a separate object.
                  _currentImageIdx = GetIndexFromReference(_sourceSeries.GetImageList(), _systolicImage);
                  if (_sourceSeries[_currentImageIdx] is ICineable)
                  {
                     (_sourceSeries[_currentImageIdx] as ICineable).SetFrame(_systolicImage.ImageView.FrameNumber);
                  }
                  SetActiveDocument(_sourceSeries[_currentImageIdx]);
               }
               break;

            case State.Diastolic:
               CommandProcessor.StudyForm_Pen(null);
               instructionsLabel.Text = Strings.R_QLVAForm0007;
               eraseButton.Enabled = true;
               _prevImageBtn.Enabled = true;
               _nextImageBtn.Enabled = true;
               backButton.Enabled = true;
               nextButton.Enabled = (_diastolicAnnotation != null) && (_diastolicAnnotation.TransformablePoints.Count > 10);
               nextButton.Text = Strings.R_QLVAForm0008;

               if (_diastolicImage != null)
               {
                  _currentImageIdx = GetIndexFromReference(_sourceSeries.GetImageList(), _diastolicImage);
                  if (_sourceSeries[_currentImageIdx] is ICineable)
                  {
                     (_sourceSeries[_currentImageIdx] as ICineable).SetFrame(_diastolicImage.ImageView.FrameNumber);
                  }
                  SetActiveDocument(_sourceSeries[_currentImageIdx]);
               }

               // Going back from Results disposes the generated report series, so the next visit
               // to Results builds it again from the current outlines.
               if (_newSeries != null)
               {
                  _newSeries.Dispose();
                  _newSeries = null;
                  _newImage = null;
               }
               break;

            case State.Results:
               CommandProcessor.StudyForm_ResetCursor(null);
               // The wait cursor covers report generation, and the finally block restores the
               // default cursor even if ShowResults throws.
               Cursor = Cursors.WaitCursor;
               try
               {
                  instructionsLabel.Text = Strings.R_QLVAForm0009;
                  eraseButton.Enabled = false;
                  _nextImageBtn.Enabled = false;
                  _prevImageBtn.Enabled = false;
                  prevFrameButton.Enabled = false;
                  nextFrameButton.Enabled = false;
                  backButton.Enabled = true;
                  nextButton.Enabled = true;
                  nextButton.Text = Strings.R_QLVAForm0010;

                  ShowResults();
               }
               finally
               {
                  Cursor = Cursors.Default;
               }
               break;
         }
      }

      /// <summary>
      /// Linear search by SOP Instance UID that returns the first matching index, or -1 when no
      /// image matches.
      /// </summary>
      private int GetIndexFromReference(ImageDocumentViewModel[] array, ImageDocumentViewModel reference)
      {
         int retVal = -1;
         for (int count = 0; count < array.Length; ++count)
         {
            if (array[count].DocumentData.SOPInstanceUID.Equals(reference.DocumentData.SOPInstanceUID))
            {
               retVal = count;
               break;
            }
         }
         return retVal;
      }

      /// <summary>
      /// Computes both volumes, clones the diastolic DICOM header into a new single-image dataset
      /// with new UIDs, draws a 1024×1024 report (title, results table, diastolic and systolic
      /// panes), stores that bitmap as the pixel data, and shows it.
      /// </summary>
      private void ShowResults()
      {
         ClearResults();

         double systolicVolume;
         double diastolicVolume;

         systolicVolume = CalculateVolumeWithDodgeMethod(_systolicImage, _systolicAnnotation, out _sAxisPt1, out _sAxisPt2);
         diastolicVolume = CalculateVolumeWithDodgeMethod(_diastolicImage, _diastolicAnnotation, out _dAxisPt1, out _dAxisPt2);

         EjectionResults results = new EjectionResults(systolicVolume, diastolicVolume);

         ImageDicomFileDocumentViewModel newMetaImage = null;

         Meltavex.Common.DicomData.DicomFile metaDicomFile = new Meltavex.Common.DicomData.DicomFile();
         // The header and dataset are cloned from the diastolic file, and pixel data, photometric
         // interpretation and frame count are removed because SetDicomFromBitmap supplies them
         // later.
         metaDicomFile.MetaData.BaseElementList = _diastolicImage.ImageView.DicomImage.Model.DicomFile.MetaData.BaseElementList.Clone();
         metaDicomFile.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
         metaDicomFile.DataSet = _diastolicImage.ImageView.DicomImage.Model.DicomFile.DataSet.Clone();
         metaDicomFile.DataSet.Remove(VrDictionary.Tags.PixelData);
         metaDicomFile.DataSet.Remove(VrDictionary.Tags.PhotometricInterpretation);
         metaDicomFile.DataSet.Remove(VrDictionary.Tags.NumberOfFrames);
         // A newly generated SOP Instance UID, and the Series Instance UID set below, keep the
         // report from sharing identifiers with the source image.
         new Meltavex.Common.DicomData.Iod.SOPCommonModuleIOD(metaDicomFile.DataSet).SOPInstanceUID = Uid.Generate(Meltavex.Common.DicomData.DicomData.ImplementationRoot);
         newMetaImage = new ImageDicomFileDocumentViewModel(new ImageDicomFileDocument(metaDicomFile));

         newMetaImage.SetString(ImageDicomFileDocumentViewModel.Tag.SERIES_INSTANCE_UID, DicomDataset.GenerateUID());
         newMetaImage.SetInteger(ImageDicomFileDocumentViewModel.Tag.INSTANCE_NUMBER, 1);

         // delete frame timing and mask fields because there is only one frame
         newMetaImage.Remove(ImageDicomFileDocumentViewModel.Tag.RECOMMENDED_DISPLAY_FRAME_RATE);
         newMetaImage.Remove(ImageDicomFileDocumentViewModel.Tag.START_TRIM);
         newMetaImage.Remove(ImageDicomFileDocumentViewModel.Tag.STOP_TRIM);
         newMetaImage.Remove(ImageDicomFileDocumentViewModel.Tag.CINE_RATE);
         newMetaImage.Remove(ImageDicomFileDocumentViewModel.Tag.FRAME_TIME);
         newMetaImage.Remove(ImageDicomFileDocumentViewModel.Tag.FRAME_TIME_VECTOR);
         newMetaImage.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_SUBTRACTION_SEQUENCE);
         newMetaImage.Remove(ImageDicomFileDocumentViewModel.Tag.RECOMMENDED_VIEWING_MODE);
         newMetaImage.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_OPERATION);
         newMetaImage.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_FRAME_NUMBERS);
         newMetaImage.Remove(ImageDicomFileDocumentViewModel.Tag.MASK_SUB_PIXEL_SHIFT);

         string desc = newMetaImage.GetString(ImageDicomFileDocumentViewModel.Tag.SERIES_DESCRIPTION);
         // The series description keeps the source text and appends a suffix taken from the
         // resources.
         newMetaImage.SetString(ImageDicomFileDocumentViewModel.Tag.SERIES_DESCRIPTION, desc + Strings.QLVAForm0006);

         _newSeries = new DisplaySetDocumentViewModel(_sourceSeries.Parent, new Meltavex.Libraries.Dicom.DicomFile(newMetaImage.Model.DicomFile, RequiredTags.None, false, false), true);
         _newImage = new ImageDocumentViewModel(_newSeries, newMetaImage, 0);
         // The new view copies the diastolic window center, width and inversion.
         _newImage.ImageView.WindowCenter = _diastolicImage.ImageView.WindowCenter;
         _newImage.ImageView.WindowWidth = _diastolicImage.ImageView.WindowWidth;
         _newImage.ImageView.Inverted = _diastolicImage.ImageView.Inverted;

         using (Bitmap image = new Bitmap(RESULTS_IMAGE_WIDTH, RESULTS_IMAGE_WIDTH, PixelFormat.Format24bppRgb))
         {
            using (Brush background = new SolidBrush(Color.Black))
            using (Brush brush = new SolidBrush(Color.White))
            using (Pen pen = new Pen(brush, 2))
            using (Font normalFont = new System.Drawing.Font("Arial", 20))
            using (Font titleFont = new System.Drawing.Font("Arial", 26, FontStyle.Underline))
            using (Graphics gfx = Graphics.FromImage(image))
            {
               gfx.FillRectangle(background, 0, 0, RESULTS_IMAGE_WIDTH, RESULTS_IMAGE_WIDTH);

               string str = Strings.R_QLVAForm0011;
               SizeF size = gfx.MeasureString(str, titleFont);
               PointF p = new PointF(RESULTS_IMAGE_WIDTH / 2 - size.Width / 2, 25);
               gfx.DrawString(str, titleFont, brush, p);

               int left = 128;
               int right = left + TABLE_WIDTH;
               int top = TABLE_TOP;
               // bottom = 125 + 5 × 60 = 425; the loop below draws rules at y = 185, 245, 305, 365
               // and 425.
               int bottom = TABLE_TOP + 5 * ROW_HEIGHT;

               // The left border starts one row down and the top edge starts at the label column,
               // so the top-left header cell has no border.
               gfx.DrawLine(pen, left, top + ROW_HEIGHT, left, bottom);
               gfx.DrawLine(pen, left + LABEL_COLUMN_WIDTH, top, left + LABEL_COLUMN_WIDTH, bottom);
               gfx.DrawLine(pen, right, top, right, bottom);
               gfx.DrawLine(pen, left + LABEL_COLUMN_WIDTH, top, right, top);
               for (int row = 0, y = top + ROW_HEIGHT; row < NUM_ROWS; row++, y += ROW_HEIGHT)
               {
                  gfx.DrawLine(pen, left, y, right, y);
               }

               // Value column cell of the header row, from x = 588 with a width of 308; rect.Y
               // then steps down one row for each volume.
               Rectangle rect = new Rectangle(left + LABEL_COLUMN_WIDTH, top, TABLE_WIDTH - LABEL_COLUMN_WIDTH, ROW_HEIGHT);
               DrawTextCentered(gfx, normalFont, brush, Strings.R_QLVAForm0016, rect);
               // Volumes are drawn only with calibrated units, because uncalibrated values are
               // pixel-based and carry no volume meaning.
               if (_showUnits)
               {
                  rect.Y += ROW_HEIGHT;
                  DrawTextCentered(gfx, normalFont, brush, results.DiastolicVolume.ToString("F3"), rect);
                  rect.Y += ROW_HEIGHT;
                  DrawTextCentered(gfx, normalFont, brush, results.SystolicVolume.ToString("F3"), rect);
                  rect.Y += ROW_HEIGHT;
                  DrawTextCentered(gfx, normalFont, brush, results.StrokeVolume.ToString("F3"), rect);
               }
               // The ejection fraction always goes in the last data row (y = 365), whether or not
               // the volume rows were drawn.
               rect.Y = bottom - ROW_HEIGHT;
               DrawTextCentered(gfx, normalFont, brush, string.Format(Strings.QLVAForm0002, (results.EjectionFraction * 100).ToString(Strings.QLVAForm0005)), rect);

               str = Strings.R_QLVAForm0012;
               size = gfx.MeasureString(str, normalFont);
               left = 168;
               // 125 + 60 + 30 = 215 is the vertical centre of the first data row (185 to 245), so
               // each label is centred in its row as y2 steps by 60.
               int y2 = (int)(top + ROW_HEIGHT + 30 - size.Height / 2);
               gfx.DrawString(str, normalFont, brush, left, y2);
               str = Strings.R_QLVAForm0013;
               y2 += ROW_HEIGHT;
               gfx.DrawString(str, normalFont, brush, left, y2);
               str = Strings.R_QLVAForm0014;
               y2 += ROW_HEIGHT;
               gfx.DrawString(str, normalFont, brush, left, y2);
               str = Strings.R_QLVAForm0015;
               y2 += ROW_HEIGHT;
               gfx.DrawString(str, normalFont, brush, left, y2);

               // Bottom-left 512-pixel pane for the diastolic frame; the systolic frame goes in
               // the bottom-right pane.
               rect = new Rectangle(0, 512, 512, 512);

               GdiGraphicsRenderer renderer = new GdiGraphicsRenderer();
               renderer.SetGraphics(gfx);
               renderer.ScreenSize = Screen.FromControl(this).Bounds.Size;
               int diastolicFrame = _diastolicImage.ImageView.FrameNumber;
               using (DicomImageView view = _diastolicImage.ImageView.DicomImage.CreateView(diastolicFrame, false))
               {
                  // Fit-to-size shrinks rect to the fitted image area inside the pane before
                  // drawing, which keeps the aspect ratio.
                  view.CalculateDestinationClientRect(rect, out rect, new ZoomProperties { Type = ZoomType.ToFit });
                  view.DrawImage(renderer, rect, null);
                  view.DrawOverlays(renderer, rect, null, null);
               }
               int systolicFrame = _systolicImage.ImageView.FrameNumber;
               rect = new Rectangle(512, 512, 512, 512);
               using (DicomImageView view = _systolicImage.ImageView.DicomImage.CreateView(systolicFrame, false))
               {
                  view.CalculateDestinationClientRect(rect, out rect, new ZoomProperties { Type = ZoomType.ToFit });
                  view.DrawImage(renderer, rect, null);
                  view.DrawOverlays(renderer, rect, null, null);
               }

               str = string.Format(Strings.QLVAForm0003, diastolicFrame);
               size = gfx.MeasureString(str, normalFont);
               // Frame captions are centred under each pane (x = 256 and x = 768) and sit 50
               // pixels above the bottom edge.
               p = new PointF(RESULTS_IMAGE_WIDTH / 4 - size.Width / 2, RESULTS_IMAGE_WIDTH - 50 - size.Height);
               gfx.DrawString(str, normalFont, brush, p);

               str = string.Format(Strings.QLVAForm0004, systolicFrame);
               size = gfx.MeasureString(str, normalFont);
               p = new PointF(RESULTS_IMAGE_WIDTH / 4 - size.Width / 2 + RESULTS_IMAGE_WIDTH / 2, RESULTS_IMAGE_WIDTH - 50 - size.Height);
               gfx.DrawString(str, normalFont, brush, p);
            }

            // Undoes every annotation the new view can undo before the bitmap becomes its pixel
            // data.
            while (_newImage.ImageView.CanUndoAnnotation())
            {
               _newImage.ImageView.UndoAnnotation();
            }
            newMetaImage.SetDicomFromBitmap(0, image, true);
         }

         _newSeries.AddImage(_newImage);
         _newImage.IsDirty = true;
         _newSeries.IsDirty = true;
         // The source rectangle covers the whole 1024-pixel canvas, and the zoom is then set to
         // fit it in the control.
         _newImage.ImageView.SourceRect = new Rectangle(0, 0, RESULTS_IMAGE_WIDTH, RESULTS_IMAGE_WIDTH);

         _newImage.ImageView.SetZoom(ZoomType.ToFit, 1.0f, _newImage.ImageView.ZoomCenter);

         SetActiveDocument(_newImage);
         _imageControl.ImageView.Reset();
      }

      /// <summary>
      /// Centres the measured string inside rect both horizontally and vertically.
      /// </summary>
      private void DrawTextCentered(Graphics g, Font f, Brush b, string str, Rectangle rect)
      {
         SizeF size = g.MeasureString(str, f);
         g.DrawString(str, f, b, rect.X + rect.Width / 2 - size.Width / 2, rect.Y + rect.Height / 2 - size.Height / 2);
      }

      private float PointDistanceSquared(PointF p1, PointF p2)
      {
         return (p2.X - p1.X) * (p2.X - p1.X) +
                    (p2.Y - p1.Y) * (p2.Y - p1.Y);
      }

      /// <summary>
      /// Takes the midpoint of the outline's first and last points as one end of the long axis, and
      /// the outline point farthest from it as the other end. Example: ends (0,0) and (10,0) give
      /// (5,0); a point at (5,40) gives a length of 40. At least two points are needed.
      /// </summary>
      private float CalculateAxis(ArrayList points, out PointF p1, out PointF p2)
      {
         PointF pt1 = (PointF)points[0];
         PointF pt2 = (PointF)points[points.Count - 1];
         p1 = new PointF((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
         p2 = (PointF)points[1];
         float dSquared = PointDistanceSquared(p1, p2);

         for (int i = 2; i < points.Count; ++i)
         {
            float d = PointDistanceSquared(p1, (PointF)points[i]);
            if (d > dSquared)
            {
               dSquared = d;
               p2 = (PointF)points[i];
            }
         }

         // Squared distances are compared in the loop, and only the winning distance has its
         // square root taken.
         return (float)Math.Sqrt(dSquared);
      }

      /// <summary>
      /// Accepts only when both axis ends lie in the same calibration region and that region uses
      /// centimetres or millimetres on both axes.
      /// </summary>
      private bool AreAxisRegionCalibrationsValid(ImageDocumentViewModel imageDoc, RegionalCalibration axis1Calibration, RegionalCalibration axis2Calibration)
      {
         if ((axis1Calibration != null) && (axis2Calibration != null))
         {
            if (axis1Calibration == axis2Calibration)
            {
               if (axis1Calibration.UnitTypeX == UnitType.Centimeters || axis1Calibration.UnitTypeX == UnitType.Millimeters)
               {
                  if (axis1Calibration.UnitTypeY == UnitType.Centimeters || axis1Calibration.UnitTypeY == UnitType.Millimeters)
                  {
                     return true;
                  }
               }
            }
         }
         return false;
      }

      /// <summary>
      /// Estimates a volume as an ellipsoid. The long axis comes from CalculateAxis, and the area
      /// comes from counting pixels inside the outline, each weighted by unitArea. The short
      /// diameter D = 4·area / (π·L) is the diameter that gives an ellipse of that area with long
      /// axis L.
      /// </summary>
      private double CalculateVolumeWithDodgeMethod(ImageDocumentViewModel imageDoc, AnnotationPen annotation, out PointF axisPt1, out PointF axisPt2)
      {
         double axisDistance = CalculateAxis(annotation.TransformablePoints, out axisPt1, out axisPt2);

         // Stays 1 without units, so the area is a pixel count and the axis is in pixels.
         double unitArea = 1;
         if (_showUnits)
         {
            if (imageDoc.ImageView.DicomImage.HasRegionalCalibration)
            {
               RegionalCalibration rc1 = imageDoc.ImageView.DicomImage.GetRegionalCalibration(axisPt1);
               RegionalCalibration rc2 = imageDoc.ImageView.DicomImage.GetRegionalCalibration(axisPt2);

               if (AreAxisRegionCalibrationsValid(imageDoc, rc1, rc2))
               {
                  // Region deltas are taken as millimetres, so a centimetre region is scaled to mm
                  // squared; the axis length goes from pixels to millimetres with the pixel's side.
                  unitArea = rc1.UnitDeltaX * rc1.UnitDeltaY;
                  if (rc1.UnitTypeX == UnitType.Centimeters)
                     unitArea *= 100; //1cm = 10mm, so 1cm squared is 100mm squared
                  axisDistance *= Math.Sqrt(unitArea);
               }
               else
               {
                  MessageBox.Show(this, Strings.InvalidMeasurements,  Strings.CalculationFailedDueToCalibrationRegions);
                  // A zero unit area makes the counted area, the diameter and so the returned
                  // volume all 0.
                  unitArea = 0;
               }
            }
            else
            {
               // The area per pixel is the product of the pixel spacings, and the axis is scaled
               // by its square root. Example: spacing 0.5 × 0.5 gives 0.25 mm² per pixel and an
               // axis factor of 0.5.
               unitArea = imageDoc.ImageView.DicomImage.PixelSpacingX * imageDoc.ImageView.DicomImage.PixelSpacingY;
               axisDistance *= Math.Sqrt(unitArea);
            }
         }

         // now count all the pixels in the image using this hit-test method
         double pixels = 0;
         // Bounding box of the outline in image coordinates; the scan below widens it by one pixel
         // on each side.
         RectangleF rect = annotation.GetContainingRectFImageCoords();

         using (GraphicsPath path = new GraphicsPath())
         {
            // The pen points become a closed polygon, and each integer pixel inside its region
            // adds unitArea.
            path.AddPolygon((PointF[])annotation.TransformablePoints.ToArray(typeof(PointF)));

            using (Region r = new Region(path))
            {
               for (int x = (int)rect.Left - 1; x < (int)rect.Right + 1; ++x)
               {
                  for (int y = (int)rect.Top - 1; y < (int)rect.Bottom + 1; ++y)
                  {
                     if (r.IsVisible(new Point(x, y)))
                     {
                        pixels += unitArea;
                     }
                  }
               }
            }
         }
         
         // Example: L = 80 mm and area = 2513.3 mm² give D = 4 × 2513.3 / (π × 80) = 40 mm.
         double diameter = 4 * pixels / (Math.PI * axisDistance);

         // ellipsoid volume from the long axis and the area-derived diameter
         return (4.0 / 3.0) * Math.PI * diameter * diameter * axisDistance / 8.0;
      }

      /// <summary>
      /// Back and Next rely on this order, because they move by adding or subtracting 1.
      /// </summary>
      enum State
      {
         Systolic,
         Diastolic,
         Results
      }
   }
}
