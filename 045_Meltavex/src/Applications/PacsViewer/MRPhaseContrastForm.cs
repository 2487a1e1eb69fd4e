/*
 * Implements an MR phase-contrast flow tool inside a viewer child window. A source series is split
 * by patient position into subseries, shown one at a time in a selection image box and stepped
 * with a vertical track bar or the mouse wheel; phase and magnitude images can also be dropped
 * into two side boxes that follow the track bar through ImagePair entries. The user draws plain,
 * excluded and reference ROIs, and Compute walks the annotated images of the new series. For each
 * plain ROI, ComputeSeriesFlow builds flow and velocity curves, which are rotated by a detected
 * phase offset and added as a graph plus a FlowMeasureResult grid to the drop-down panel list.
 * _results and _graphs grow in the same order as those panels, so CalculateShunt can pair indices
 * across them, and Unwrap rewrites aliased phase pixels inside each ROI for the chosen vessel
 * type.
 */
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Common.DicomData;
using Meltavex.Instrumentation;
using Meltavex.Interfaces;
using Meltavex.Libraries.DicomControls;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Data;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Services;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Pacs.WPFCommon;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    public class MRPhaseContrastForm : ViewerChildWindow, IImageViewSettingsProvider
    {
        const int RESULTS_IMAGE_WIDTH = 768;

        const int TABLE_WIDTH = 640;
        const int TABLE_TOP = 225;
        const int LABEL_COLUMN_WIDTH = 384;

        const int ROW_HEIGHT = 60;
        const int NUM_ROWS = 6;

        /// <summary>
        /// Bundles the user's choices from GetUserInputParams with the velocity encoding and vendor
        /// that GetCalcParams reads from the first image. It is a struct, so when ComputeSeriesFlow
        /// clears ContainBothMagAndPhase on its parameter, the caller's copy keeps its own value.
        /// </summary>
        private struct CalculationParam
        {
            public bool Invert;
            /// <summary>
            /// Holds the change of the offset numeric since the previous read, not its absolute
            /// value; StartFlowCalculation overwrites it with the offset detected from each ROI's
            /// flow curve.
            /// </summary>
            public int OffsetPhases;
            public float Venc;
            /// <summary>
            /// Divisor used by GetPixelScaleToVelocity in the masked ModalityVendor.GE case and
            /// passed unchanged to UnwrapPhase.
            /// </summary>
            public float VencScale_GE;
            public bool MagMask_GE;
            public ModalityVendor ModalityVendor;
            public bool ContainBothMagAndPhase;
            public VesselType VesselType;
        }

        /// <summary>
        /// GE is the first member, so a CalculationParam that never passes through GetCalcParams
        /// reports ModalityVendor.GE. GetCalcParams only ever sets GE or SIEMENS, and
        /// GetPixelScaleToVelocity treats every other value with a scale of 1.
        /// </summary>
        private enum ModalityVendor
        {
            GE,
            SIEMENS,
            PHILIPS,
            OTHER
        }

        /// <summary>
        /// Chosen by unboxing the Tag that OnLoad puts on each vessel radio button; DoUnwrap only
        /// corrects phases for ARTERY and VEIN, while CSF and OTHER leave every value as it is.
        /// </summary>
        private enum VesselType
        {
            ARTERY,
            VEIN,
            CSF,
            OTHER
        }

        /// <summary>
        /// One entry per subseries in _phaseMagnitudePair: Value1 receives the copy dropped into
        /// the phase box and Value2 the copy dropped into the magnitude box. Both start null, and
        /// LoadEditControls uses them to pick which display set each side box shows when the track
        /// bar moves.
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
                this._value1 = value1;
                this._value2 = value2;
            }

            public ImageDocumentViewModel Value1
            {
                get
                {
                    return _value1;
                }
                set
                {
                    _value1 = value;
                }
            }

            public ImageDocumentViewModel Value2
            {
                get
                {
                    return _value2;
                }
                set
                {
                    _value2 = value;
                }
            }

            /// <summary>
            /// Replaces both members in one call, with the same effect as the two-argument
            /// constructor.
            /// </summary>
            public void SetImagePair(ImageDocumentViewModel value1, ImageDocumentViewModel value2)
            {
                this._value1 = value1;
                this._value2 = value2;
            }

        };

        /// <summary>
        /// Shown read-only in a PropertyGrid by AddDropDownPanel. The attributes supply captions
        /// and the "Results" category, and the converters print two decimals. Since this is a
        /// struct, the grid receives a boxed copy and later changes to the stored element in
        /// _results do not reach it.
        /// </summary>
        private struct FlowMeasureResult
        {
            [DisplayName("Venc (cm/sec)")]
            [Category("Results")]
            [TypeConverter(typeof(FloatConverter))]
            [ReadOnly(true)]
            public float Venc { get; set; }

            /// <summary>
            /// Has no converter, so the grid prints the plain integer taken from
            /// annotationImage.HeartRate.
            /// </summary>
            [DisplayName("Heart Rate (beats/min)")]
            [Category("Results")]
            [ReadOnly(true)]
            public int HeartRate { get; set; }

            [DisplayName("Area (cm²)")]
            [Category("Results")]
            [TypeConverter(typeof(FloatConverter))]
            [ReadOnly(true)]
            public float Area { get; set; }

            /// <summary>
            /// Sum of the positive and negative time integrals of the ROI flow. The per-minute
            /// fields below multiply their per-beat values by HeartRate; for example, 1.2 per beat
            /// at 70 beats gives a NetVolume of 84.
            /// </summary>
            [DisplayName("Net Volume Flow Per Beat (ml/beat)")]
            [Category("Results")]
            [TypeConverter(typeof(DoubleConverter))]
            [ReadOnly(true)]
            public double NetVolumePerBeat { get; set; }

            [DisplayName("Average Volume Flow Rate per Cardiac Cycle (ml/sec)")]
            [Category("Results")]
            [TypeConverter(typeof(DoubleConverter))]
            [ReadOnly(true)]
            public double AvgFlowRatePerBeat { get; set; }

            [DisplayName("Average Velocity per Cardiac Cycle (cm/sec)")]
            [Category("Results")]
            [TypeConverter(typeof(DoubleConverter))]
            [ReadOnly(true)]
            public double AvgVelocityPerBeat { get; set; }

            [DisplayName("Net Volume Flow Rate (ml/min)")]
            [Category("Results")]
            [TypeConverter(typeof(DoubleConverter))]
            [ReadOnly(true)]
            public double NetVolume { get; set; }

            [DisplayName("Net Positive Volume Flow Rate (ml/min)")]
            [Category("Results")]
            [TypeConverter(typeof(DoubleConverter))]
            [ReadOnly(true)]
            public double PositiveVolume { get; set; }

            [DisplayName("Net Negative Volume Flow Rate (ml/min)")]
            [Category("Results")]
            [TypeConverter(typeof(DoubleConverter))]
            [ReadOnly(true)]
            public double NegativeVolume { get; set; }

            [DisplayName("Peak Positive Velocity (cm/sec)")]
            [Category("Results")]
            [TypeConverter(typeof(FloatConverter))]
            [ReadOnly(true)]
            public float PeakPositiveVelocity { get; set; }

            [DisplayName("Peak Negative Velocity (cm/sec)")]
            [Category("Results")]
            [TypeConverter(typeof(FloatConverter))]
            [ReadOnly(true)]
            public float PeakNegativeVelocity { get; set; }
        };

        #region FloatConverter
        /// <summary>
        /// Formats a float with the "0.00" pattern, so 3.14159f is shown as 3.14. Every other
        /// destination type goes to the base converter, and the cast assumes the property really is
        /// a float.
        /// </summary>
        private class FloatConverter : TypeConverter
        {
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    return ((float)value).ToString("0.00");
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
        #endregion

        #region DoubleConverter
        /// <summary>
        /// Same as FloatConverter for double properties; 12.3 is shown as 12.30.
        /// </summary>
        private class DoubleConverter : TypeConverter
        {
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    return ((double)value).ToString("0.00");
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
        #endregion

        #region UnitConverter
        /// <summary>
        /// Prints the value with two decimals followed by Units, so 1.5f with "ml" becomes "1.50
        /// ml"; the value must be a float for the cast to succeed.
        /// </summary>
        private class UnitConverter : TypeConverter
        {
            public UnitConverter(string units)
            {
                Units = units;
            }

            public string Units { get; set; }

            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    return string.Format("{0} {1}", ((float)value).ToString("0.00"), Units);
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
        #endregion        

        /// <summary>
        /// Built by GetSubSeries; the track bar value is used directly as an index into this list,
        /// so its range is kept at 0 to Count - 1.
        /// </summary>
        List<DisplaySetDocumentViewModel> _subseries;
        /// <summary>
        /// Keyed by the subseries objects themselves. InitializeDisplaysetDocument inserts an empty
        /// pair for each one, which LoadEditControls depends on because it reads entries through
        /// the indexer.
        /// </summary>
        Dictionary<DisplaySetDocumentViewModel, ImagePair> _phaseMagnitudePair;
        ImageBoxDefinition _selectionLayoutDefinition;
        TiledImageBox _selectionImageBox;
        /// <summary>
        /// The side boxes are created lazily by the first drop on their panel and stay null until
        /// then, which is why every use of them checks for null first.
        /// </summary>
        TiledImageBox _phaseImageBox;
        TiledImageBox _magnitudeImageBox;
        /// <summary>
        /// Created by CreateNewInstance from the source series; flow calculation and unwrapping
        /// read its images by index, and its annotations are erased when the form closes or Erase
        /// All is pressed.
        /// </summary>
        DisplaySetDocumentViewModel _newSeries;
        IDialogPreferenceProvider _prefProvider;
        Rectangle _oldClientRectangle = new Rectangle();
        /// <summary>
        /// _results and _graphs are appended in the same order as the panels, so index i in each
        /// list describes the same ROI; ClearAllResults empties all three together to keep them
        /// aligned.
        /// </summary>
        List<FlowMeasureResult> _results;
        /// <summary>
        /// Records whether the curves now on screen are flipped relative to how they were computed;
        /// ApplyParamsToGraph toggles it whenever it negates the points.
        /// </summary>
        bool _isInverted;
        /// <summary>
        /// Last absolute value of the offset numeric seen by GetUserInputParams, which subtracts it
        /// to produce the OffsetPhases delta.
        /// </summary>
        int _offsetPhaseLast;
        List<GraphXY> _graphs;
        /// <summary>
        /// Set to false by Compute and true by Plot Phase before StartFlowCalculation runs; only
        /// the masked ModalityVendor.GE case of GetPixelScaleToVelocity reads it.
        /// </summary>
        bool _shouldShowPhase;

        private System.Windows.Forms.SplitContainer _leftRightSplitter;
        private System.Windows.Forms.Panel _selectionPanel;
        private System.Windows.Forms.Panel _panelPhaseImg;
        private System.Windows.Forms.Panel _panelMagnitudeImg;
        private System.Windows.Forms.Label _phaseLabel2;
        private System.Windows.Forms.Label _magnitudeLabel2;
        private System.Windows.Forms.Label _phaseLabel1;
        private System.Windows.Forms.Label _magnitudeLabel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel _panelOptions;
        private DropDownPanelList _dropDownPanelList;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button _btnCompute;
        private System.Windows.Forms.Button _btnExcludeRegion;
        private System.Windows.Forms.Button _btnSpecifyRegion;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox _chkboxInvert;
        private System.Windows.Forms.NumericUpDown _numOffsetPhase;
        private NovaTrackBar _subseriesTrackBar;
        private System.Windows.Forms.Label shuntValue_label;
        private System.Windows.Forms.Label shunt_label;
        private System.Windows.Forms.RadioButton _radioBtnShunt1;
        private System.Windows.Forms.RadioButton _radioBtnShunt2;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button _btnRefRegion;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.Button _btnEraseAll;
        private System.Windows.Forms.Button _btnResetCursor;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// Read by GetUserInputParams as ContainBothMagAndPhase; ComputeSeriesFlow unticks it when
        /// the phase images lack matching magnitude images one cardiac block later.
        /// </summary>
        private System.Windows.Forms.CheckBox _checkBox_magNphase;
        private System.Windows.Forms.CheckBox checkBox_magNphase;
        private System.Windows.Forms.Button _btnUnwrap;
        private System.Windows.Forms.Panel _panelUnwrap;
        private System.Windows.Forms.GroupBox _groupBoxUnwrap;
        private System.Windows.Forms.GroupBox _groupBoxVesselType;
        private System.Windows.Forms.RadioButton _radioBtnVein;
        private System.Windows.Forms.RadioButton _radioBtnArtery;
        private System.Windows.Forms.Button _btnRevertUnwrap;
        private System.Windows.Forms.RadioButton _radioBtnOther;
        private System.Windows.Forms.RadioButton _radioBtnCSF;
        private System.Windows.Forms.Button _btnPlotPhase;
        
        /// <summary>
        /// Throws NotSupportedException whenever DesignMode is false, so at run time the form can
        /// only be built through the three-argument constructor.
        /// </summary>
        public MRPhaseContrastForm()
        {
            if (!DesignMode)
            {
                throw new NotSupportedException(Strings.QLVAForm0001);
            }
            InitializeComponent();            
        }

        /// <summary>
        /// The order of the steps matters here. InitializeComponent creates the panels,
        /// InitializeSelectionControl creates the selection box and track bar, and
        /// InitializeDisplaysetDocument then fills them. Setting the track bar value inside that
        /// last call already raises ValueChanged and selects a subseries, before the explicit
        /// SelectSubseries below runs.
        /// </summary>
        public MRPhaseContrastForm(DisplaySetDocumentViewModel sourceSeries, Form parent, IDialogPreferenceProvider prefProvider)
            : base(parent, prefProvider)
        {
            InitializeComponent();
            _prefProvider = prefProvider;

            // The flags mark the new instance as belonging to the current study and not to the
            // second one, matching the flags set on every subseries in GetSubSeries.
            _newSeries = sourceSeries.CreateNewInstance();
            _newSeries.IsMemberOfCurrentStudy = true;
            _newSeries.IsMemberOfSecondStudy = false;
            _phaseMagnitudePair = new Dictionary<DisplaySetDocumentViewModel, ImagePair>();

            InitializeSelectionControl();
            InitializeDisplaysetDocument(_newSeries);

            // Both side panels allow dropping; DragOver only grants Copy when the payload holds an
            // ImageDocumentViewModel, and DragDrop builds the side box on first use.
            _panelPhaseImg.DragOver += new DragEventHandler(OnPhasePanelDragOver);
            _panelPhaseImg.DragDrop += new DragEventHandler(OnPhasePanelDragDrop);

            _panelMagnitudeImg.DragOver += new DragEventHandler(OnMagnitudePanelDragOver);
            _panelMagnitudeImg.DragDrop += new DragEventHandler(OnMagnitudePanelDragDrop);

            MouseWheel += OnMouseWheel;
            
            // While neither side box exists yet, LoadEditControls only reads the empty pair for
            // this index and changes nothing else.
            SelectSubseries((uint)(_subseriesTrackBar.Value)); //Display first image in subseries with default window/level when form loads            
                      
            WindowState = FormWindowState.Maximized;

            // Runs after the maximize so the row height set to zero applies to the final layout.
            RemovePhaseMagnitudePanels();

            _results = new List<FlowMeasureResult>();
            _graphs = new List<GraphXY>();
            // Expanding or collapsing a result panel raises this event, which recomputes the shunt
            // ratio from the panels that are now expanded.
            _dropDownPanelList._dropPanelStatusChanged += DropDownPanelChanged;

            // Applies the window width and center of the source's first image to the selection box
            // so every subseries starts with the same contrast.
            ChangeWindowLevel(sourceSeries);
        }

        /// <summary>
        /// Hides the image row of the right-hand table: the magnitude panel's row is read while the
        /// panel still sits in the table, then both panels are removed and that row's height is set
        /// to zero.
        /// </summary>
        private void RemovePhaseMagnitudePanels()
        {
            var cellPosPanelMgn = tableLayoutPanel1.GetCellPosition(_panelMagnitudeImg);
            tableLayoutPanel1.Controls.Remove(_panelMagnitudeImg);
            tableLayoutPanel1.Controls.Remove(_panelPhaseImg);
            tableLayoutPanel1.RowStyles[cellPosPanelMgn.Row].Height = 0f;            
        }

        /// <summary>
        /// Annotations drawn on the new series are erased as the form closes; any exception is
        /// swallowed so that closing still goes ahead.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (_newSeries != null)
            {
                try
                {
                    EraseAllAnnotations(_newSeries);
                }
                catch 
                {
                }
            }
        }

        /// <summary>
        /// Resetting the cursor after closing stops the polygon or circle tool started by the
        /// region buttons from staying active in the main viewer.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            Annotation.StartDate = DateTime.MinValue; //Stop ruler timer.
            CommandProcessor.StudyForm_ResetCursor(null);
        }

        /// <summary>
        /// Walks down from the form through GetChildAtPoint until it reaches the selection box or a
        /// side panel under the mouse, then moves the track bar one step within its range. With
        /// Value 2 and Maximum 4 over the selection box, one forward notch gives 3 and ValueChanged
        /// selects that subseries.
        /// </summary>
        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            Control c = this;

            if (c != null)
            {
                NovaTrackBar selectedTrackBar = null;
                Point screenPoint = c.PointToScreen(e.Location);

                // Determine whether the user is hovering over a trackable image box.
                while (selectedTrackBar == null && c != null && c.HasChildren)
                {
                    // Each level needs the screen point converted into the client coordinates of
                    // the control currently being searched, because GetChildAtPoint works in those
                    // coordinates.
                    Point clientPoint = c.PointToClient(screenPoint);
                    c = c.GetChildAtPoint(clientPoint);
                    if (c != null)
                    {
                        if (c.Equals(_selectionImageBox) || c.Equals(_panelPhaseImg) || c.Equals(_panelMagnitudeImg))
                        {
                            selectedTrackBar = _subseriesTrackBar;
                        }
                    }
                }

                if (selectedTrackBar != null)
                {
                    // A Delta of 1 or less, including zero, counts as a downward step.
                    if (e.Delta > 1)
                    {
                        if (selectedTrackBar.Value < selectedTrackBar.Maximum)
                        {
                            selectedTrackBar.Value = selectedTrackBar.Value + 1;
                        }
                    }
                    else
                    {
                        if (selectedTrackBar.Value > selectedTrackBar.Minimum)
                        {
                            selectedTrackBar.Value = selectedTrackBar.Value - 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the dropped image, and every image from other subseries with the same
        /// TimeSequence, into the magnitude box. Each copy gets its own non-aggregate display set
        /// named "Diastole", has its overlays cleared and uses this form as its settings provider,
        /// so zoom is shared through GetZoom and SetZoom.
        /// </summary>
        private void OnMagnitudePanelDragDrop(object sender, DragEventArgs e)
        {
            ImageDocumentViewModel document = e.Data.GetData(typeof(ImageDocumentViewModel)) as ImageDocumentViewModel;

            if (document != null)
            {
                // The box is a 1x1 tiled layout built only on the first drop; later drops add more
                // display sets to the same box.
                if (_magnitudeImageBox == null)
                {
                    ImageBoxDefinition ibd = new ImageBoxDefinition()
                    {
                        TileDimensions = new Size(1, 1),
                        LayoutType = ImageBoxLayoutType.Tiled
                    };

                    _magnitudeImageBox = new TiledImageBox()
                    {
                        DataContext = new ImageBoxDefinitionViewModel(ibd),
                    };

                    _magnitudeImageBox.ShowCaptionBar = false;
                    _magnitudeImageBox.BorderStyle = ControlBorderStyle.None;
                    _magnitudeImageBox.Dock = DockStyle.Fill;
                    _magnitudeImageBox.AllowInternalChangesToLayoutSize = false;
                    _magnitudeImageBox.Visible = true;

                    // Hooks the empty mouse enter and leave handlers to each image control of the
                    // newly built box.
                    foreach (var imageControl in _magnitudeImageBox.HangingProtocol.Controls)
                    {
                        var idc = (ImageDisplayControl)imageControl;
                        idc.MouseEnter += OnEditControlMouseEnter;
                        idc.MouseLeave += OnEditControlMouseLeave;
                    }

                    // The placeholder labels are hidden once the panel holds an image box.
                    _magnitudeLabel1.Visible = false;
                    _magnitudeLabel2.Visible = false;

                    _panelMagnitudeImg.Controls.Add(_magnitudeImageBox);
                }

                /* Add tag related document on magnitude image box too. */
                var taggedDocuments = GetRelatedImageDocuments(document);                            

                // The list starts with the dropped image itself, so at least one copy is always
                // added here.
                foreach (var doc in taggedDocuments)
                {
                    // Copy each phase DICOM object to the author control.
                    var phaseAuthorDocument = new DisplaySetDocumentViewModel(GetCurrentDisplaysetDocument().Parent, "Diastole");
                    phaseAuthorDocument.IsAggregate = false;

                    // Copy document.
                    var phaseCopyDocument = doc.Copy();

                    // Erase phase all annotations.
                    phaseCopyDocument.ImageView.OverlayViews.Clear();

                    phaseAuthorDocument.AddImage(phaseCopyDocument);

                    // Makes the copy ask this form for zoom, highlight and color settings, so both
                    // side boxes render with the single Zoom value kept on the form.
                    phaseCopyDocument.ImageViewSettingsProvider = this;

                    _magnitudeImageBox.AddDisplaySetDocument(phaseAuthorDocument);

                    // The panel shows this display set only when the dropped document compares
                    // equal to the copy made from it; the other related copies are just added to
                    // the box.
                    if (document.Equals(phaseCopyDocument) && _magnitudeImageBox.DataContext != null)
                    {
                        _magnitudeImageBox.DataContext.Document = phaseAuthorDocument;
                    }

                    // key은 dragdrop한 magnitudeimagebox의 현재 component element이다.
                    // 즉, selectionImageBox(mr원본)에서의 해당하는 phaseImageBox와 maginitudeImageBox 중
                    // 이제 magnitudeImageBox에 해당하는  image component이다. 따라서 pair에서 몇 번째 이미지인지 파악하고
                    // 같은 index의 imagevalue2를 allocate한다.
                    _phaseMagnitudePair[LookupDocumentFromImage(_selectionImageBox, phaseCopyDocument)].Value2 = phaseCopyDocument;
                }

                // Once both side boxes exist, the offset numeric is reset to zero; if it was not
                // already zero, its ValueChanged handler rotates any existing graphs back.
                if (_phaseImageBox != null)
                {
                    InitializeParameters();
                }                
            }
        }

        /// <summary>
        /// Signals Copy for image documents and None for anything else, which decides whether
        /// Windows shows a drop cursor over the magnitude panel.
        /// </summary>
        private void OnMagnitudePanelDragOver(object sender, DragEventArgs e)
        {
            ImageDocumentViewModel document = e.Data.GetData(typeof(ImageDocumentViewModel)) as ImageDocumentViewModel;

            if (document != null)
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void OnEditControlMouseEnter(object sender, EventArgs e)
        {
        }

        private void OnEditControlMouseLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// GetUserInputParams unboxes each radio button's Tag as a VesselType, so these assignments
        /// must happen before any Compute, Plot Phase or Unwrap click reads them.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
            Annotation.StartDate = DateTime.Now; //Start ruler timer.
            
            // Set velocity specification button tags
            _radioBtnArtery.Tag = VesselType.ARTERY;
            _radioBtnVein.Tag = VesselType.VEIN;
            _radioBtnCSF.Tag = VesselType.CSF;
            _radioBtnOther.Tag = VesselType.OTHER;
        }

        /// <summary>
        /// Mirrors the magnitude drop: the copies go into display sets named "Systole", and each
        /// copy is stored as Value1 of the pair belonging to the subseries that contains it.
        /// </summary>
        private void OnPhasePanelDragDrop(object sender, DragEventArgs e)
        {
            ImageDocumentViewModel document = e.Data.GetData(typeof(ImageDocumentViewModel)) as ImageDocumentViewModel;

            if (document != null)
            {
                if (_phaseImageBox == null)
                {
                    ImageBoxDefinition ibd = new ImageBoxDefinition()
                    {
                        TileDimensions = new Size(1, 1),
                        LayoutType = ImageBoxLayoutType.Tiled
                    };

                    _phaseImageBox = new TiledImageBox()
                    {
                        DataContext = new ImageBoxDefinitionViewModel(ibd)
                    };

                    _phaseImageBox.ShowCaptionBar = false;
                    _phaseImageBox.BorderStyle = ControlBorderStyle.None;
                    _phaseImageBox.Dock = DockStyle.Fill;
                    _phaseImageBox.AllowInternalChangesToLayoutSize = false;
                    _phaseImageBox.Visible = true;

                    _phaseLabel1.Visible = false;
                    _phaseLabel2.Visible = false;

                    _panelPhaseImg.Controls.Add(_phaseImageBox);
                }

                // tagged된 image도 그리자.
                var taggedDocuments = GetRelatedImageDocuments(document);
                
                // Set phase c DICOM object to authorControl.
                foreach (var doc in taggedDocuments)
                {
                    // Copy each phase DICOM object to the author control.
                    var phaseAuthorDocument = new DisplaySetDocumentViewModel(GetCurrentDisplaysetDocument().Parent, "Systole");
                    // Each related copy gets a separate display set, so the box can switch between
                    // them as LoadEditControls assigns the pair's set for the chosen subseries.
                    phaseAuthorDocument.IsAggregate = false;

                    // Copy document.
                    var phaseCopyDocument = doc.Copy();

                    // Erase phase all annotations.
                    phaseCopyDocument.ImageView.OverlayViews.Clear();

                    phaseAuthorDocument.AddImage(phaseCopyDocument);

                    phaseCopyDocument.ImageViewSettingsProvider = this;

                    // Adds the set to the box's list of display sets; the document actually shown
                    // changes only in the Equals branch below or later in LoadEditControls.
                    _phaseImageBox.AddDisplaySetDocument(phaseAuthorDocument);

                    if (document.Equals(phaseCopyDocument) && _phaseImageBox.DataContext != null)
                    {
                        _phaseImageBox.DataContext.Document = phaseAuthorDocument;
                    }

                    // key은 dragdrop한 phaseimagebox의 현재 페이즈 component element이다.
                    // 즉, selectionImageBox(mr원본)에서의 해당하는 phaseImageBox와 maginitudeImageBox 중
                    // 이제 phasebimageBox에 해당하는  image component이다. 따라서 pair에서 몇 번째 이미지인지 파악하고
                    // 같은 index의 imagevalue1을 allocate한다.
                    _phaseMagnitudePair[LookupDocumentFromImage(_selectionImageBox, phaseCopyDocument)].Value1 = phaseCopyDocument;
                }

                // Unlike the magnitude handler, these handlers are attached on every drop, after
                // the copies have been added.
                foreach (var imageControl in _phaseImageBox.HangingProtocol.Controls)
                {
                    var idc = (ImageDisplayControl)imageControl;
                    idc.MouseEnter += OnEditControlMouseEnter;
                    idc.MouseLeave += OnEditControlMouseLeave;
                }

                // Reset the offset only when the other box already exists, matching the check in
                // the magnitude drop handler.
                if (_magnitudeImageBox != null)
                {
                    InitializeParameters();
                }
            }
        }        

        /// <summary>
        /// When a window/level drag ends in the selection box, the sender's window and level are
        /// copied to every subseries and to each display set in both side boxes. Other drag modes,
        /// or a sender that is not an ImageDocumentViewModel, leave everything unchanged.
        /// </summary>
        private void OnSubseriesDragOpEnded(object sender, DicomImageControl.DragOpEventArgs e)
        {
            ImageControl.ImageDragMode mode = (ImageControl.ImageDragMode)e.Mode;

            if (mode == ImageControl.ImageDragMode.WINDOW_LEVEL)
            {
                ImageDocumentViewModel context = sender as ImageDocumentViewModel;

                if (context != null)
                {
                    foreach (DisplaySetDocumentViewModel sereis in _subseries)
                    {
                        sereis.SetWindowLevel(context, false, true);
                    }
                    if (_phaseImageBox != null)
                    {
                        foreach (DisplaySetDocumentViewModel series in _phaseImageBox.DisplaySetDocuments)
                        {
                            series.SetWindowLevel(context, false, true);
                        }
                    }
                    if (_magnitudeImageBox != null)
                    {
                        foreach (DisplaySetDocumentViewModel series in _magnitudeImageBox.DisplaySetDocuments)
                        {
                            series.SetWindowLevel(context, false, true);
                        }
                    }
                }
            }
        }

        private void OnPhasePanelDragOver(object sender, DragEventArgs e)
        {
            ImageDocumentViewModel document = e.Data.GetData(typeof(ImageDocumentViewModel)) as ImageDocumentViewModel;

            if (document != null)
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// The track bar value is already limited to 0 through _subseries.Count - 1, so the cast to
        /// uint and the list index both stay in range.
        /// </summary>
        private void OnSubseriesTrackBarValueChanged(object sender, EventArgs e)
        {
            SelectSubseries((uint)(_subseriesTrackBar.Value));
        }

        /// <summary>
        /// Clearing the flag makes the masked ModalityVendor.GE scale convert pixels to velocity
        /// instead of only normalizing them.
        /// </summary>
        private void OnButton_Compute_Click(object sender, EventArgs e)
        {
            _shouldShowPhase = false;
            StartFlowCalculation();
        }

        /// <summary>
        /// Inversion is applied during computation, so existing results are discarded and the user
        /// must compute again.
        /// </summary>
        private void InvertCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            ClearAllResults();
        }

        private void WeightedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ClearAllResults();
        }

        /// <summary>
        /// Reading the user inputs also records the current offset value, so the delta it applies
        /// is measured from the last read.
        /// </summary>
        private void OnButton_ApplyParams_Click(object sender, EventArgs e)
        {
            ApplyParamsToGraph(GetUserInputParams());
        }

        /// <summary>
        /// For example, moving the numeric from 0 to 2 rotates each curve by 2 points; a later move
        /// from 2 to 3 rotates it by only 1 more.
        /// </summary>
        private void OffsetPhaseNumeric_ValueChanged(object sender, EventArgs e)
        {
            ApplyParamsToGraph(GetUserInputParams());
        }

        /// <summary>
        /// Clearing both static flags makes the next polygon a plain ROI, which
        /// StartFlowCalculation turns into a result; red is set as the annotation pen and brush.
        /// </summary>
        private void OnButton_SelectRegion_Click(object sender, EventArgs e)
        {
            Annotation.IsCreatedForExclusion = false;
            Annotation.IsCreatedForReference = false;

            Color color = Color.Red;

            Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.AnnotationPen = new Pen(color);
            Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.AnnotationBrush = new SolidBrush(color);

            CommandProcessor.StudyForm_Polygon(null);
        }

        /// <summary>
        /// Blue polygons drawn after this are passed as exAnnotations to each ROI calculation on
        /// the same image.
        /// </summary>
        private void OnButton_ExcludeRegion_Click(object sender, EventArgs e)
        {
            Annotation.IsCreatedForExclusion = true;
            Annotation.IsCreatedForReference = false;

            Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.AnnotationPen = new Pen(Color.Blue);
            Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.AnnotationBrush = new SolidBrush(Color.Blue);

            CommandProcessor.StudyForm_Polygon(null);
        }

        /// <summary>
        /// Cyan circles drawn after this act as the baseline: the mean of their averages is
        /// subtracted from every ROI value on that image.
        /// </summary>
        private void OnButton_ReferenceRegion_Click(object sender, EventArgs e)
        {
            Annotation.IsCreatedForReference = true;
            Annotation.IsCreatedForExclusion = false;

            Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.AnnotationPen = new Pen(Color.Cyan);
            Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.AnnotationBrush = new SolidBrush(Color.Cyan);

            CommandProcessor.StudyForm_Circle(null);
        }

        /// <summary>
        /// Both shunt radio handlers only recompute the ratio, whichever button raised the event.
        /// </summary>
        private void OnRadioButton_Shunt1_CheckedChanged(object sender, EventArgs e)
        {
            CalculateShunt();
        }

        private void OnRadioButton_Shunt2_CheckedChanged(object sender, EventArgs e)
        {
            CalculateShunt();
        }

        private void OnButton_ResetCursor_Click(object sender, EventArgs e)
        {
            CommandProcessor.StudyForm_ResetCursor(null);
        }

        /// <summary>
        /// A failed erase is reported and logged, but the results are cleared either way, so no
        /// panel is left for annotations that may still be shown.
        /// </summary>
        private void OnButton_EraseAll_Click(object sender, EventArgs e)
        {
            if (_newSeries != null)
            {
                try
                {
                    EraseAllAnnotations(_newSeries);
                }
                catch (Exception exc)
                {
                    var message = "Failed to erase all annotations.";
                    MessageBox.Show(message);
                    Logging.Default.Error(message,exc);
                }
                ClearAllResults();
            }
        }

        /// <summary>
        /// Reads the vendor and encoding from the first image and unwraps each plain ROI;
        /// exceptions from either step are not caught in this handler.
        /// </summary>
        private void OnButton_Unwrap_Click(object sender, EventArgs e)
        {            
            var calcParam = RetrieveFlowParamsFromImage();
            StartUnwrapRegion(calcParam);
        }

        private void OnButton_RevertUnwrap_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// With the flag set, the masked ModalityVendor.GE case scales pixels into a normalized
        /// range instead of velocity; other vendors produce the same curves as Compute.
        /// </summary>
        private void OnButton_PlotPhase_Click(object sender, EventArgs e)
        {
            _shouldShowPhase = true;
            StartFlowCalculation();
        }

        /// <summary>
        /// Erases annotations on each image of the given display set; exceptions propagate to the
        /// callers, which catch them.
        /// </summary>
        private void EraseAllAnnotations(DisplaySetDocumentViewModel ds)
        {
            foreach (ImageDocumentViewModel doc in ds)
            {
                doc.ImageView.EraseAnnotations();
            }
        }

        /// <summary>
        /// Undoes one annotation on each image in the box's current display set, then ends any
        /// annotation still in progress; a null box or document does nothing.
        /// </summary>
        private void EraseControlAnnotation(TiledImageBox control)
        {
            if (control != null && control.DisplaySetDocument != null)
            {
                foreach (ImageDocumentViewModel doc in control.DisplaySetDocument)
                {
                    doc.ImageView.UndoAnnotation();
                }
                control.EndActiveAnnotation();
            }
        }

        /// <summary>
        /// Indexes the list with the track bar value, which InitializeDisplaysetDocument keeps
        /// between 0 and Count - 1.
        /// </summary>
        private DisplaySetDocumentViewModel GetCurrentDisplaysetDocument()
        {
            return _subseries[_subseriesTrackBar.Value];
        }

        #region phase data

        /// <summary>
        /// Returns the given image first, then every image from the other subseries whose
        /// TimeSequence equals its own. For example, a dropped image at 120 in subseries 2 also
        /// pulls in the images at 120 from subseries 0, 1 and 3. An image without a time sequence
        /// returns only itself, and the comparison is exact float equality.
        /// </summary>
        private List<ImageDocumentViewModel> GetRelatedImageDocuments(ImageDocumentViewModel document)
        {
            List<ImageDocumentViewModel> relatedImageDocument = new List<ImageDocumentViewModel>();
            relatedImageDocument.Add(document);

            if (document.ImageView.DicomImage.HasTimeSequence)
            {
                float tag = document.ImageView.DicomImage.TimeSequence;

                foreach (DisplaySetDocumentViewModel dsdvm in _subseries)
                {
                    if (dsdvm != GetCurrentDisplaysetDocument())
                    {
                        foreach (ImageDocumentViewModel idvm in dsdvm)
                        {
                            if (idvm.ImageView.DicomImage.HasTimeSequence && idvm.ImageView.DicomImage.TimeSequence == tag)
                            {
                                relatedImageDocument.Add(idvm);
                            }
                        }
                    }
                }
            }

            return relatedImageDocument;
        }

        /// <summary>
        /// Retrieve subseries from DisplaySetDocumentViewModel. If images within a DisplaySetDocumentViewModel represent 
        /// multiple series, a subseries is retrieved for each different series. Dictionary key is slice location of subseries.
        /// </summary>
        /// <param name="dsDVM"></param>
        /// <returns>List of subseries. If only one series is contained, original document is returned. </returns>
        private List<DisplaySetDocumentViewModel> GetSubSeries(DisplaySetDocumentViewModel dsDVM)
        {
            // Generate subseries for each different slice location.            
            Dictionary<Vector3D, DisplaySetDocumentViewModel> subSeriesList = new Dictionary<Vector3D, DisplaySetDocumentViewModel>();
            // Throws if any image's parent UID differs from the set's UID. Images are then grouped
            // by PatientPosition, and images missing a view, a DICOM image or a position are
            // skipped. For example, 60 images at 3 positions give 3 subseries of 20, while 60
            // images at 60 distinct positions return the original set.
            Uid seriesInsanceUidFromDsDVM = dsDVM.InstanceUID;
            foreach (ImageDocumentViewModel idvm in dsDVM)
            {                
                if (idvm.Parent.InstanceUID != seriesInsanceUidFromDsDVM)
                {
                    throw new InvalidOperationException("All files within DisplaySetDocument must be from the same series.");
                }
                
                if (idvm.ImageView != null 
                    && idvm.ImageView.DicomImage != null)
                {
                    Vector3D slicelocKey = idvm.ImageView.DicomImage.PatientPosition;
                    if(slicelocKey != null)
                    {
                        if (!subSeriesList.ContainsKey(slicelocKey))
                        {
                            // A missing series description falls back to the name "Series" instead
                            // of aborting the split.
                            string name;
                            try
                            {
                                name = dsDVM.DocumentData.SeriesDescription;
                            }
                            catch
                            {
                                name = "Series";
                            }

                            // 기존 DisplaySetContentController를 초기화하여 새로운 객체생성
                            IDisplaySetContentController model = new Meltavex.Pacs.HangingProtocol.Controllers.DisplaySetContentController(
                                new DisplaySetDefinitionViewModel(
                                    new DisplaySetDefinition()
                                    {
                                        AllowNonFilteredContent = false,
                                        ImageSetNumber = 1,
                                        Label = name
                                    }
                                ));

                            // Each subseries gets its own content controller labelled with the
                            // series name and is flagged like _newSeries as a non-aggregate member
                            // of the current study.
                            DisplaySetDocumentViewModel subSeries = new DisplaySetDocumentViewModel(dsDVM.Parent, name)
                            {
                                Model = model
                            };
                            subSeries.IsAggregate = false;
                            subSeries.IsMemberOfCurrentStudy = true;
                            subSeries.IsMemberOfSecondStudy = false;
                            subSeriesList.Add(slicelocKey, subSeries);
                        }

                        subSeriesList[slicelocKey].AddImage(idvm);
                    }                    
                }
            }

            List<DisplaySetDocumentViewModel> result = new List<DisplaySetDocumentViewModel>();
            // The count is compared with ImageCount, so skipped images without a position also
            // count toward this test.
            if(subSeriesList.Count == dsDVM.ImageCount)
            {
                // It means every image has different slice location, so just return original document.
                result.Add(dsDVM);
            }
            else
            {
                // The track bar index follows the dictionary's enumeration order of the positions.
                foreach(DisplaySetDocumentViewModel subDsDvm in subSeriesList.Values)
                {
                    result.Add(subDsDvm);
                }
            }

            return result;
        }

        /// <summary>
        /// With 5 subseries the track bar runs from 0 to 4 and starts at the middle value 2, while
        /// a single subseries hides the bar and leaves it at 0. Every subseries also gets an empty
        /// ImagePair, which later drops fill in.
        /// </summary>
        private void InitializeDisplaysetDocument(DisplaySetDocumentViewModel dsdvm)
        {
            _subseries = GetSubSeries(dsdvm);

            foreach (DisplaySetDocumentViewModel subseries in _subseries)
            {               
                _selectionImageBox.AddDisplaySetDocument(subseries);
                _phaseMagnitudePair[subseries] = new ImagePair();
            }

            _subseriesTrackBar.Minimum = 0;
            _subseriesTrackBar.Maximum = _subseries.Count - 1;

            if (_subseries.Count <= 1)
            {
                _subseriesTrackBar.Hide();
            }
            else
            {
                int med = _subseriesTrackBar.Maximum / 2;
                _subseriesTrackBar.Value = med;
            }
        }

        /// <summary>
        /// Must run before InitializeDisplaysetDocument, which adds subseries to the box created
        /// here and sets this track bar's range. The bar moves one subseries per large change and
        /// syncs window/level when a drag ends.
        /// </summary>
        private void InitializeSelectionControl()
        {
            _selectionLayoutDefinition = new ImageBoxDefinition();
            _selectionLayoutDefinition.LayoutType = ImageBoxLayoutType.Tiled;
            _selectionLayoutDefinition.TileDimensions = new Size(1, 1);

            var vm = new ImageBoxDefinitionViewModel(_selectionLayoutDefinition);
            _selectionImageBox = new TiledImageBox()
            {
                DataContext = vm,
            };

            _selectionImageBox.Dock = DockStyle.Fill;
            _selectionImageBox.ShowMaximizeButton = false;
            _selectionImageBox.ShowCloseButton = false;
            _selectionImageBox.AllowInternalChangesToLayoutSize = false;
            _selectionImageBox.BorderStyle = ControlBorderStyle.None;
            
            _selectionImageBox.CaptionBarAddUserButton(Strings.R_StudyDisplayPanel0012,
                           Bitmaps.GetBitmap("ChooseImageLayoutButton14.png"),
                           Bitmaps.GetBitmap("ChooseImageLayoutButtonDisabled14.png"),
                            "Choose image layout",
                           OnSelectLayoutClicked);

            _selectionImageBox.DragOpEnded += OnSubseriesDragOpEnded;

            _selectionImageBox.Visible = true;

            _selectionPanel.Controls.Add(_selectionImageBox);

            _subseriesTrackBar = new NovaTrackBar();
            _subseriesTrackBar.Dock = DockStyle.Right;
            _subseriesTrackBar.Orientation = Orientation.Vertical;
            _subseriesTrackBar.LargeChange = 1;
            _subseriesTrackBar.ValueChanged += OnSubseriesTrackBarValueChanged;

            _selectionPanel.Controls.Add(_subseriesTrackBar);
        }

        /// <summary>
        /// Ends any annotation in progress in each side box, then shows the display set in that box
        /// that holds the pair's copy for this subseries. If nothing was dropped for this
        /// subseries, the lookup returns null and null is assigned.
        /// </summary>
        private void LoadEditControls(uint index)
        {
            // key should be indicating DisplaySetDocument (aggregated images in the same phase marked by tag script file: "syngo Measure.tag")
            ImagePair entry = _phaseMagnitudePair[_subseries[(int)index]];

            if (_phaseImageBox != null)
            {
                _phaseImageBox.EndActiveAnnotation();

                if (_phaseImageBox.DataContext != null)
                {
                    _phaseImageBox.DataContext.Document = LookupDocumentFromImage(_phaseImageBox, entry.Value1);
                }
            }

            if (_magnitudeImageBox != null)
            {
                _magnitudeImageBox.EndActiveAnnotation();

                if (_magnitudeImageBox.DataContext != null)
                {
                    _magnitudeImageBox.DataContext.Document = LookupDocumentFromImage(_magnitudeImageBox, entry.Value2);
                }
            }
        }

        /// <summary>
        /// Return a DisplaySetDocument containing the image document
        /// </summary>
        /// <param name="control"></param>
        /// <param name="document"></param>
        /// <returns></returns>
        private DisplaySetDocumentViewModel LookupDocumentFromImage(TiledImageBox control, ImageDocumentViewModel document)
        {
            // Linear search over each display set and each of its images using Equals; the first
            // match wins, and null is returned for a null box, a null document that matches
            // nothing, or no match at all.
            DisplaySetDocumentViewModel result = null;
            if (control != null)
            {
                foreach (DisplaySetDocumentViewModel displaySetDocument in control.DisplaySetDocuments)
                {
                    bool found = false;
                    foreach (ImageDocumentViewModel imageDocument in displaySetDocument)
                    {
                        if (imageDocument.Equals(document))
                        {
                            result = displaySetDocument;
                            found = true;
                            break;
                        }
                    }

                    if (found == true)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Shows the indexed subseries in the selection box and then moves both side boxes to the
        /// matching copies; the index must be below _subseries.Count.
        /// </summary>
        private void SelectSubseries(uint index)
        {
            if (_selectionImageBox.DataContext != null)
            {
                _selectionImageBox.DataContext.Document = _subseries[(int)index];
            }
            
            LoadEditControls(index);
        }

        /// <summary>
        /// Expects the caption button's grandparent to be the ImageBoxControl and asks it to open
        /// its item layout chooser.
        /// </summary>
        private void OnSelectLayoutClicked(object sender, EventArgs e)
        {
            Control button = (Control)sender;
            ImageBoxControl imageBoxControl = button.Parent.Parent as ImageBoxControl;
            ImageBoxCommand cmd = new ImageBoxCommand((uint)ImageBoxCommands.ChooseItemLayout, null);

            imageBoxControl.PerformOperation(ref cmd);
        }
        #endregion        

        #region IDisposable

        /// <summary>
        /// The selection box's display sets are disposed through DisposeSubSeries before the box
        /// itself; the other fields are only released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(_phaseMagnitudePair != null)
                {
                    _phaseMagnitudePair.Clear();
                    _phaseMagnitudePair = null;
                }

                if(_subseries!=null)
                {                    
                    _subseries = null;
                }

                if (_newSeries != null)
                {    
                    _newSeries = null;
                }
                
                if (_selectionImageBox != null)
                {
                    DisposeSubSeries(_selectionImageBox);                  
                    _selectionImageBox.Dispose();
                    _selectionImageBox = null;                  
                }
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Subseries have their own copy of image document view models so
        /// owners are responsible for disposing.
        /// </summary>
        /// <param name="imageBox"></param>
        private void DisposeSubSeries(TiledImageBox imageBox)
        {
            // Disposes each non-null display set in the returned array and clears that slot; a
            // null or empty array does nothing.
            DisplaySetDocumentViewModel[] array = imageBox.DisplaySetDocuments;
            if (array != null && array.Length != 0)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    if (array[i] != null)
                    {
                        array[i].Dispose();
                        array[i] = null;
                    }
                }
            }           
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// The designer layout has a splitter with the selection panel on the left and a fixed
        /// right-hand table holding the image row, options, unwrap panel and result list. Most
        /// sizes and texts come from the form's resources, and "Vein" and the second shunt button
        /// start checked.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MRPhaseContrastForm));
            _leftRightSplitter = new System.Windows.Forms.SplitContainer();
            _selectionPanel = new System.Windows.Forms.Panel();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            _panelMagnitudeImg = new System.Windows.Forms.Panel();
            _magnitudeLabel1 = new System.Windows.Forms.Label();
            _magnitudeLabel2 = new System.Windows.Forms.Label();
            _panelPhaseImg = new System.Windows.Forms.Panel();
            _phaseLabel1 = new System.Windows.Forms.Label();
            _phaseLabel2 = new System.Windows.Forms.Label();
            _panelOptions = new System.Windows.Forms.Panel();
            groupBox1 = new System.Windows.Forms.GroupBox();
            _checkBox_magNphase = new System.Windows.Forms.CheckBox();
            _btnEraseAll = new System.Windows.Forms.Button();
            _btnResetCursor = new System.Windows.Forms.Button();
            _btnRefRegion = new System.Windows.Forms.Button();
            _btnCompute = new System.Windows.Forms.Button();
            groupBox2 = new System.Windows.Forms.GroupBox();
            label4 = new System.Windows.Forms.Label();
            pictureBox4 = new System.Windows.Forms.PictureBox();
            pictureBox3 = new System.Windows.Forms.PictureBox();
            pictureBox2 = new System.Windows.Forms.PictureBox();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            shunt_label = new System.Windows.Forms.Label();
            _radioBtnShunt1 = new System.Windows.Forms.RadioButton();
            shuntValue_label = new System.Windows.Forms.Label();
            _radioBtnShunt2 = new System.Windows.Forms.RadioButton();
            _btnSpecifyRegion = new System.Windows.Forms.Button();
            _numOffsetPhase = new System.Windows.Forms.NumericUpDown();
            _btnExcludeRegion = new System.Windows.Forms.Button();
            label2 = new System.Windows.Forms.Label();
            _chkboxInvert = new System.Windows.Forms.CheckBox();
            _dropDownPanelList = new DropDownPanelList();
            _panelUnwrap = new System.Windows.Forms.Panel();
            _groupBoxUnwrap = new System.Windows.Forms.GroupBox();
            _groupBoxVesselType = new System.Windows.Forms.GroupBox();
            _radioBtnOther = new System.Windows.Forms.RadioButton();
            _radioBtnCSF = new System.Windows.Forms.RadioButton();
            _radioBtnVein = new System.Windows.Forms.RadioButton();
            _radioBtnArtery = new System.Windows.Forms.RadioButton();
            _btnRevertUnwrap = new System.Windows.Forms.Button();
            _btnUnwrap = new System.Windows.Forms.Button();
            _btnPlotPhase = new System.Windows.Forms.Button();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            checkBox_magNphase = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(_leftRightSplitter)).BeginInit();
            _leftRightSplitter.Panel1.SuspendLayout();
            _leftRightSplitter.Panel2.SuspendLayout();
            _leftRightSplitter.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            _panelMagnitudeImg.SuspendLayout();
            _panelPhaseImg.SuspendLayout();
            _panelOptions.SuspendLayout();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(_numOffsetPhase)).BeginInit();
            _panelUnwrap.SuspendLayout();
            _groupBoxUnwrap.SuspendLayout();
            _groupBoxVesselType.SuspendLayout();
            SuspendLayout();
            // 
            // _leftRightSplitter
            // 
            resources.ApplyResources(_leftRightSplitter, "_leftRightSplitter");
            _leftRightSplitter.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            _leftRightSplitter.Name = "_leftRightSplitter";
            // 
            // _leftRightSplitter.Panel1
            // 
            _leftRightSplitter.Panel1.Controls.Add(_selectionPanel);
            // 
            // _leftRightSplitter.Panel2
            // 
            _leftRightSplitter.Panel2.Controls.Add(tableLayoutPanel1);
            // 
            // _selectionPanel
            // 
            _selectionPanel.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(_selectionPanel, "_selectionPanel");
            _selectionPanel.Name = "_selectionPanel";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            // Two columns; row 0 holds the magnitude and phase images (RemovePhaseMagnitudePanels
            // sets its height), rows 1-3 the options, unwrap and list panels.
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel1.RowCount = 4;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.Controls.Add(_panelMagnitudeImg, 0, 0);
            tableLayoutPanel1.Controls.Add(_panelPhaseImg, 1, 0);
            tableLayoutPanel1.Controls.Add(_panelOptions, 0, 1);
            tableLayoutPanel1.Controls.Add(_dropDownPanelList, 0, 3);
            tableLayoutPanel1.Controls.Add(_panelUnwrap, 0, 2);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _panelMagnitudeImg
            // 
            _panelMagnitudeImg.AllowDrop = true;
            _panelMagnitudeImg.BackColor = System.Drawing.Color.Black;
            _panelMagnitudeImg.Controls.Add(_magnitudeLabel1);
            _panelMagnitudeImg.Controls.Add(_magnitudeLabel2);
            resources.ApplyResources(_panelMagnitudeImg, "_panelMagnitudeImg");
            _panelMagnitudeImg.Name = "_panelMagnitudeImg";
            // 
            // _magnitudeLabel1
            // 
            resources.ApplyResources(_magnitudeLabel1, "_magnitudeLabel1");
            _magnitudeLabel1.ForeColor = System.Drawing.Color.White;
            _magnitudeLabel1.Name = "_magnitudeLabel1";
            // 
            // _magnitudeLabel2
            // 
            resources.ApplyResources(_magnitudeLabel2, "_magnitudeLabel2");
            _magnitudeLabel2.ForeColor = System.Drawing.Color.White;
            _magnitudeLabel2.Name = "_magnitudeLabel2";
            // 
            // _panelPhaseImg
            // 
            _panelPhaseImg.AllowDrop = true;
            _panelPhaseImg.BackColor = System.Drawing.Color.Black;
            _panelPhaseImg.Controls.Add(_phaseLabel1);
            _panelPhaseImg.Controls.Add(_phaseLabel2);
            resources.ApplyResources(_panelPhaseImg, "_panelPhaseImg");
            _panelPhaseImg.Name = "_panelPhaseImg";
            // 
            // _phaseLabel1
            // 
            resources.ApplyResources(_phaseLabel1, "_phaseLabel1");
            _phaseLabel1.ForeColor = System.Drawing.Color.White;
            _phaseLabel1.Name = "_phaseLabel1";
            // 
            // _phaseLabel2
            // 
            resources.ApplyResources(_phaseLabel2, "_phaseLabel2");
            _phaseLabel2.ForeColor = System.Drawing.Color.White;
            _phaseLabel2.Name = "_phaseLabel2";
            // 
            // _panelOptions
            // 
            tableLayoutPanel1.SetColumnSpan(_panelOptions, 2);
            _panelOptions.Controls.Add(groupBox1);
            resources.ApplyResources(_panelOptions, "_panelOptions");
            _panelOptions.Name = "_panelOptions";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(_checkBox_magNphase);
            groupBox1.Controls.Add(_btnEraseAll);
            groupBox1.Controls.Add(_btnResetCursor);
            groupBox1.Controls.Add(_btnRefRegion);
            groupBox1.Controls.Add(_btnCompute);
            groupBox1.Controls.Add(groupBox2);
            groupBox1.Controls.Add(_btnSpecifyRegion);
            groupBox1.Controls.Add(_numOffsetPhase);
            groupBox1.Controls.Add(_btnExcludeRegion);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(_chkboxInvert);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // _checkBox_magNphase
            // 
            resources.ApplyResources(_checkBox_magNphase, "_checkBox_magNphase");
            _checkBox_magNphase.Checked = true;
            _checkBox_magNphase.CheckState = System.Windows.Forms.CheckState.Checked;
            _checkBox_magNphase.Name = "_checkBox_magNphase";
            toolTip1.SetToolTip(_checkBox_magNphase, resources.GetString("_checkBox_magNphase.ToolTip"));
            _checkBox_magNphase.UseVisualStyleBackColor = true;
            // 
            // _btnEraseAll
            // 
            resources.ApplyResources(_btnEraseAll, "_btnEraseAll");
            _btnEraseAll.Name = "_btnEraseAll";
            toolTip1.SetToolTip(_btnEraseAll, resources.GetString("_btnEraseAll.ToolTip"));
            _btnEraseAll.Click += new System.EventHandler(OnButton_EraseAll_Click);
            // 
            // _btnResetCursor
            // 
            resources.ApplyResources(_btnResetCursor, "_btnResetCursor");
            _btnResetCursor.Name = "_btnResetCursor";
            toolTip1.SetToolTip(_btnResetCursor, resources.GetString("_btnResetCursor.ToolTip"));
            _btnResetCursor.Click += new System.EventHandler(OnButton_ResetCursor_Click);
            // 
            // _btnRefRegion
            // 
            resources.ApplyResources(_btnRefRegion, "_btnRefRegion");
            _btnRefRegion.Name = "_btnRefRegion";
            toolTip1.SetToolTip(_btnRefRegion, resources.GetString("_btnRefRegion.ToolTip"));
            _btnRefRegion.Click += new System.EventHandler(OnButton_ReferenceRegion_Click);
            // 
            // _btnCompute
            // 
            resources.ApplyResources(_btnCompute, "_btnCompute");
            _btnCompute.Name = "_btnCompute";
            toolTip1.SetToolTip(_btnCompute, resources.GetString("_btnCompute.ToolTip"));
            _btnCompute.Click += new System.EventHandler(OnButton_Compute_Click);
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(label4);
            groupBox2.Controls.Add(pictureBox4);
            groupBox2.Controls.Add(pictureBox3);
            groupBox2.Controls.Add(pictureBox2);
            groupBox2.Controls.Add(pictureBox1);
            groupBox2.Controls.Add(shunt_label);
            groupBox2.Controls.Add(_radioBtnShunt1);
            groupBox2.Controls.Add(shuntValue_label);
            groupBox2.Controls.Add(_radioBtnShunt2);
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.Name = "groupBox2";
            groupBox2.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // pictureBox4
            // 
            resources.ApplyResources(pictureBox4, "pictureBox4");
            pictureBox4.Name = "pictureBox4";
            pictureBox4.TabStop = false;
            // 
            // pictureBox3
            // 
            resources.ApplyResources(pictureBox3, "pictureBox3");
            pictureBox3.Name = "pictureBox3";
            pictureBox3.TabStop = false;
            // 
            // pictureBox2
            // 
            resources.ApplyResources(pictureBox2, "pictureBox2");
            pictureBox2.Name = "pictureBox2";
            pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // shunt_label
            // 
            resources.ApplyResources(shunt_label, "shunt_label");
            shunt_label.Name = "shunt_label";
            // 
            // _radioBtnShunt1
            // 
            resources.ApplyResources(_radioBtnShunt1, "_radioBtnShunt1");
            _radioBtnShunt1.Name = "_radioBtnShunt1";
            toolTip1.SetToolTip(_radioBtnShunt1, resources.GetString("_radioBtnShunt1.ToolTip"));
            _radioBtnShunt1.UseVisualStyleBackColor = true;
            _radioBtnShunt1.CheckedChanged += new System.EventHandler(OnRadioButton_Shunt2_CheckedChanged);
            // 
            // shuntValue_label
            // 
            resources.ApplyResources(shuntValue_label, "shuntValue_label");
            shuntValue_label.BackColor = System.Drawing.SystemColors.ControlLight;
            shuntValue_label.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            shuntValue_label.Name = "shuntValue_label";
            // 
            // _radioBtnShunt2
            // 
            resources.ApplyResources(_radioBtnShunt2, "_radioBtnShunt2");
            _radioBtnShunt2.Checked = true;
            _radioBtnShunt2.Name = "_radioBtnShunt2";
            _radioBtnShunt2.TabStop = true;
            toolTip1.SetToolTip(_radioBtnShunt2, resources.GetString("_radioBtnShunt2.ToolTip"));
            _radioBtnShunt2.UseVisualStyleBackColor = true;
            _radioBtnShunt2.CheckedChanged += new System.EventHandler(OnRadioButton_Shunt1_CheckedChanged);
            // 
            // _btnSpecifyRegion
            // 
            resources.ApplyResources(_btnSpecifyRegion, "_btnSpecifyRegion");
            _btnSpecifyRegion.Name = "_btnSpecifyRegion";
            toolTip1.SetToolTip(_btnSpecifyRegion, resources.GetString("_btnSpecifyRegion.ToolTip"));
            _btnSpecifyRegion.Click += new System.EventHandler(OnButton_SelectRegion_Click);
            // 
            // _numOffsetPhase
            // 
            resources.ApplyResources(_numOffsetPhase, "_numOffsetPhase");
            _numOffsetPhase.Name = "_numOffsetPhase";
            toolTip1.SetToolTip(_numOffsetPhase, resources.GetString("_numOffsetPhase.ToolTip"));
            _numOffsetPhase.ValueChanged += new System.EventHandler(OffsetPhaseNumeric_ValueChanged);
            // 
            // _btnExcludeRegion
            // 
            resources.ApplyResources(_btnExcludeRegion, "_btnExcludeRegion");
            _btnExcludeRegion.Name = "_btnExcludeRegion";
            toolTip1.SetToolTip(_btnExcludeRegion, resources.GetString("_btnExcludeRegion.ToolTip"));
            _btnExcludeRegion.Click += new System.EventHandler(OnButton_ExcludeRegion_Click);
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // _chkboxInvert
            // 
            resources.ApplyResources(_chkboxInvert, "_chkboxInvert");
            _chkboxInvert.Name = "_chkboxInvert";
            toolTip1.SetToolTip(_chkboxInvert, resources.GetString("_chkboxInvert.ToolTip"));
            _chkboxInvert.UseVisualStyleBackColor = true;
            _chkboxInvert.CheckedChanged += new System.EventHandler(InvertCheckbox_CheckedChanged);
            // 
            // _dropDownPanelList
            // 
            resources.ApplyResources(_dropDownPanelList, "_dropDownPanelList");
            tableLayoutPanel1.SetColumnSpan(_dropDownPanelList, 2);
            _dropDownPanelList.Name = "_dropDownPanelList";
            // 
            // _panelUnwrap
            // 
            tableLayoutPanel1.SetColumnSpan(_panelUnwrap, 2);
            _panelUnwrap.Controls.Add(_groupBoxUnwrap);
            resources.ApplyResources(_panelUnwrap, "_panelUnwrap");
            _panelUnwrap.Name = "_panelUnwrap";
            // 
            // _groupBoxUnwrap
            // 
            _groupBoxUnwrap.Controls.Add(_groupBoxVesselType);
            _groupBoxUnwrap.Controls.Add(_btnRevertUnwrap);
            _groupBoxUnwrap.Controls.Add(_btnUnwrap);
            _groupBoxUnwrap.Controls.Add(_btnPlotPhase);
            resources.ApplyResources(_groupBoxUnwrap, "_groupBoxUnwrap");
            _groupBoxUnwrap.Name = "_groupBoxUnwrap";
            _groupBoxUnwrap.TabStop = false;
            // 
            // _groupBoxVesselType
            // 
            _groupBoxVesselType.Controls.Add(_radioBtnOther);
            _groupBoxVesselType.Controls.Add(_radioBtnCSF);
            _groupBoxVesselType.Controls.Add(_radioBtnVein);
            _groupBoxVesselType.Controls.Add(_radioBtnArtery);
            resources.ApplyResources(_groupBoxVesselType, "_groupBoxVesselType");
            _groupBoxVesselType.Name = "_groupBoxVesselType";
            _groupBoxVesselType.TabStop = false;
            // 
            // _radioBtnOther
            // 
            resources.ApplyResources(_radioBtnOther, "_radioBtnOther");
            _radioBtnOther.Name = "_radioBtnOther";
            _radioBtnOther.UseVisualStyleBackColor = true;
            // 
            // _radioBtnCSF
            // 
            resources.ApplyResources(_radioBtnCSF, "_radioBtnCSF");
            _radioBtnCSF.Name = "_radioBtnCSF";
            _radioBtnCSF.UseVisualStyleBackColor = true;
            // 
            // _radioBtnVein
            // 
            resources.ApplyResources(_radioBtnVein, "_radioBtnVein");
            _radioBtnVein.Checked = true;
            _radioBtnVein.Name = "_radioBtnVein";
            _radioBtnVein.TabStop = true;
            _radioBtnVein.UseVisualStyleBackColor = true;
            // 
            // _radioBtnArtery
            // 
            resources.ApplyResources(_radioBtnArtery, "_radioBtnArtery");
            _radioBtnArtery.Name = "_radioBtnArtery";
            _radioBtnArtery.UseVisualStyleBackColor = true;
            // 
            // _btnRevertUnwrap
            // 
            resources.ApplyResources(_btnRevertUnwrap, "_btnRevertUnwrap");
            _btnRevertUnwrap.Name = "_btnRevertUnwrap";
            toolTip1.SetToolTip(_btnRevertUnwrap, resources.GetString("_btnRevertUnwrap.ToolTip"));
            _btnRevertUnwrap.Click += new System.EventHandler(OnButton_RevertUnwrap_Click);
            // 
            // _btnUnwrap
            // 
            resources.ApplyResources(_btnUnwrap, "_btnUnwrap");
            _btnUnwrap.Name = "_btnUnwrap";
            toolTip1.SetToolTip(_btnUnwrap, resources.GetString("_btnUnwrap.ToolTip"));
            _btnUnwrap.Click += new System.EventHandler(OnButton_Unwrap_Click);
            // 
            // _btnPlotPhase
            // 
            resources.ApplyResources(_btnPlotPhase, "_btnPlotPhase");
            _btnPlotPhase.Name = "_btnPlotPhase";
            toolTip1.SetToolTip(_btnPlotPhase, resources.GetString("_btnPlotPhase.ToolTip"));
            _btnPlotPhase.Click += new System.EventHandler(OnButton_PlotPhase_Click);
            // 
            // checkBox_magNphase
            // 
            resources.ApplyResources(checkBox_magNphase, "checkBox_magNphase");
            checkBox_magNphase.Checked = true;
            checkBox_magNphase.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBox_magNphase.Name = "checkBox_magNphase";
            checkBox_magNphase.UseVisualStyleBackColor = true;
            // 
            // MRPhaseContrastForm
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(_leftRightSplitter);
            MinimizeBox = false;
            Name = "MRPhaseContrastForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            _leftRightSplitter.Panel1.ResumeLayout(false);
            _leftRightSplitter.Panel2.ResumeLayout(false);
            _leftRightSplitter.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(_leftRightSplitter)).EndInit();
            _leftRightSplitter.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            _panelMagnitudeImg.ResumeLayout(false);
            _panelMagnitudeImg.PerformLayout();
            _panelPhaseImg.ResumeLayout(false);
            _panelPhaseImg.PerformLayout();
            _panelOptions.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(_numOffsetPhase)).EndInit();
            _panelUnwrap.ResumeLayout(false);
            _groupBoxUnwrap.ResumeLayout(false);
            _groupBoxVesselType.ResumeLayout(false);
            _groupBoxVesselType.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        #region Size/Zoom/Pan/Layout methods

        public void OnSelectionActiveChildChangedHandler(IHangingProtocolParentControl sender, IHangingProtocolControl lastActiveChild)
        {
        }

        /// <summary>
        /// Invalidates each side box with its children so every copy redraws using the zoom
        /// returned by GetZoom.
        /// </summary>
        private void ZoomChanged()
        {
            if (_magnitudeImageBox != null)
            {
                _magnitudeImageBox.Invalidate(true);
            }

            if (_phaseImageBox != null)
            {
                _phaseImageBox.Invalidate(true);
            }
        }

#region Meltavex.Pacs.ViewerDicomImaging.IImageViewSettingsProvider Members

        /// <summary>
        /// Null until SetZoom is first called; until then GetZoom returns whatever default the
        /// caller supplies.
        /// </summary>
        private ZoomProperties? Zoom { get; set; }

        public ZoomProperties GetZoom(ZoomProperties defaultZoom)
        {
            if (Zoom != null)
            {
                return Zoom.Value;
            } 
            else 
            {
                return defaultZoom;
            }
        }

        /// <summary>
        /// Stores and repaints only when no zoom is stored yet or the new value differs, so
        /// repeated identical calls do not invalidate the side boxes.
        /// </summary>
        public void SetZoom(ZoomProperties newZoom)
        {
            bool hasZoomChanged = false;

            if (!Zoom.HasValue || !Zoom.Value.Equals(newZoom))
            {
                hasZoomChanged = true;
            }

            if (hasZoomChanged)
            {
                Zoom = newZoom;
                ZoomChanged();
            }
        }

        /// <summary>
        /// The remaining provider members return fixed answers: no teaching images, no
        /// cross-patient display, no colorizing, a null color map, and a highlight threshold that
        /// passes through unchanged.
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
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Plain storage backed by _oldClientRectangle; nothing else in the form reads it.
        /// </summary>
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

        public int? GetHighlightThreshold(int? defaultValue)
        {
            return defaultValue;
        }

        public void SetHighlightThreshold(int? newValue)
        {
        }

        public bool ShowScale { get; set; }

        public bool ShouldColorize(bool defaultValue)
        {
            return false;
        }

        public ColorMap[] GetColorMap(string defaultColorMap)
        {
            return null;
        }

        public string ColorMapName { get; set; }

#endregion
        #endregion

        #region flow calculation

        /// <summary>
        /// If the numeric held 3, setting it to 0 makes the next read produce OffsetPhases -3, so
        /// existing graphs rotate back by three points.
        /// </summary>
        private void InitializeParameters()
        {
            _numOffsetPhase.Value = 0;
        }

        /// <summary>
        /// Clear all 
        /// </summary>
        private void ClearAllResults()
        {
            // All three collections are emptied together so panel index i keeps matching
            // _results[i] and _graphs[i].
            _dropDownPanelList.Clear();
            _results.Clear();
            _graphs.Clear();
        }

        /// <summary>
        /// Starts from an empty result list. If the vendor or encoding cannot be read, it shows an
        /// error tagged with the series' study UID, series UID and modality and returns with no
        /// results. Otherwise each annotated image's drawings are split into excluded, reference
        /// and plain ROIs, and each plain ROI becomes one graph, one result and one panel.
        /// </summary>
        private void StartFlowCalculation()
        {
            ClearAllResults();

            CalculationParam calcParam;

            try
            {
                calcParam = GetCalcParams();
            }
            catch (Exception exc)
            {
                Meltavex.Pacs.PacsViewer.App.Instance.ShowError(
                    null,
                    "Unable to perform a Flow calculation.  The images do not contain required data.",
                    new SeriesContext()
                        {
                            StudyUID = _newSeries.DocumentData.StudyInstanceUID,
                            SeriesUID = _newSeries.DocumentData.SeriesInstanceUID,
                            Modality = _newSeries.DocumentData.Modality
                        },
                    exc);

                return;
            }

            // 1. calculate area under the curve for each ROI - circle
            foreach (ImageDocumentViewModel imageDocument in _newSeries)
            {
                if (imageDocument.ImageView.HasAnnotations)
                {
                    // exclude annotation 있으면 함께
                    List<AnnotationDrawing> excludedList = new List<AnnotationDrawing>();
                    List<AnnotationDrawing> referenceList = new List<AnnotationDrawing>();

                    foreach (AnnotationReference annoRef in imageDocument.ImageView.AnnotationReferences)
                    {
                        AnnotationDrawing anno = annoRef.Annotation as AnnotationDrawing;

                        if (anno != null)
                        {
                            if (anno.IsExcluded)
                            {
                                excludedList.Add(anno);
                            }
                            else if (anno.IsReference)
                            {
                                referenceList.Add(anno);
                            }
                        }
                    }

                    foreach (AnnotationReference annoRef in imageDocument.ImageView.AnnotationReferences)
                    {
                        AnnotationDrawing anno = annoRef.Annotation as AnnotationDrawing;
                                         
                        if (anno != null)
                        {
                            if (anno.IsExcluded == false && anno.IsReference == false)
                            {
                                // 2. build seriesxy object with all CA info
                                FlowMeasureResult flowRes;
                                // flowRes is filled even when the returned list is null or empty,
                                // but only ROIs that produce at least one curve are kept.
                                List<SeriesXYCurve> plotCurveList = ComputeSeriesFlow(anno, referenceList, excludedList, imageDocument.ImageView.DicomImage, calcParam, out flowRes);

                                // velocity와 velocity*area 곡선에 offset을 반영
                                if (plotCurveList != null && plotCurveList.Count > 0)
                                {
                                    // The offset is detected on the first curve, which is the flow
                                    // curve when it has points. Setting the numeric raises
                                    // ValueChanged, which rotates graphs already added in this run
                                    // by the change and records the new value.
                                    var offset = ComputeInitialBestOffset(plotCurveList[0].Points);

                                    calcParam.OffsetPhases = offset;
                                    _numOffsetPhase.Value = offset;

                                    GraphXY graphXY = new GraphXY();
                                    graphXY.Series.Clear();

                                    foreach (SeriesXYCurve curve in plotCurveList)
                                    {
                                        // ShiftCurveWithOffset computes its own offset from each
                                        // curve's points, so the two curves of one ROI can be
                                        // rotated by different amounts.
                                        PointF[] points = ShiftCurveWithOffset(curve, offset);

                                        if (points != null)
                                        {
                                            curve.Points = points.ToList();
                                        }

                                        graphXY.Series.Add(curve);
                                    }

                                    // These two adds happen right before the panel is added, which
                                    // keeps the three collections aligned by index.
                                    _graphs.Add(graphXY);
                                    _results.Add(flowRes);
                                    // 여기서 panel 만들자.
                                    AddDropDownPanel(graphXY, flowRes);
                                }
                            }
                        }
                    }
                }
            }

            // With at least one result, the list scroll position is reset, the panels are laid out
            // and the shunt ratio is refreshed.
            if(_results.Count > 0)
            {
                _dropDownPanelList.AutoScrollPosition = new Point(-_dropDownPanelList.AutoScrollOffset.X, -_dropDownPanelList.AutoScrollOffset.Y);
                _dropDownPanelList.ManagePanelSpace();
                CalculateShunt();
            }
        }

        private void DropDownPanelChanged(object sender, EventArgs e)
        {
            CalculateShunt();
        }

        /// <summary>
        /// Needs at least two expanded panels and uses the first two indices in list order. With
        /// indices [1, 3] and NetVolume values of 120 and 60, the second shunt button gives 2 and
        /// the first gives 0.5. A zero denominator yields Infinity or NaN text rather than an
        /// exception, because NetVolume is double.
        /// </summary>
        private void CalculateShunt()
        {
            int[] indexArray = _dropDownPanelList.GetExpandedPanelIndices().ToArray();

            if (indexArray.Length > 1)
            {                
                if (_radioBtnShunt2.Checked)
                {
                    shuntValue_label.Text = (_results[indexArray[0]].NetVolume/_results[indexArray[1]].NetVolume).ToString();
                }
                else
                {
                    shuntValue_label.Text = (_results[indexArray[1]].NetVolume / _results[indexArray[0]].NetVolume).ToString();
                }

                // Boxes 1 and 4 show the first selected ROI's curve color and boxes 2 and 3 the
                // second's.
                DrawColoredRect(pictureBox1, _graphs[indexArray[0]].Series[0].Color);
                DrawColoredRect(pictureBox2, _graphs[indexArray[1]].Series[0].Color);
                DrawColoredRect(pictureBox3, _graphs[indexArray[1]].Series[0].Color);
                DrawColoredRect(pictureBox4, _graphs[indexArray[0]].Series[0].Color);
            }
            else
            {
                ClearColoredRect(pictureBox1);
                ClearColoredRect(pictureBox2);
                ClearColoredRect(pictureBox3);
                ClearColoredRect(pictureBox4);
                shuntValue_label.Text = "N/A";
            }
        }

        /// <summary>
        /// Fills a new bitmap the size of the picture box with the color and assigns it as the
        /// box's image, so the swatch survives repaints.
        /// </summary>
        private void DrawColoredRect(PictureBox pb, Color color)
        {
            Bitmap oMemoryImage = new Bitmap(pb.Width, pb.Height);
            // From the memory image, create a Graphics object
            using (Graphics gr = Graphics.FromImage(oMemoryImage))
            {
                using (SolidBrush brush = new SolidBrush(color))
                {
                    gr.FillRectangle(brush, 0, 0, pb.Width, pb.Height);
                }
            }
            pb.Image = oMemoryImage;
        }

        /// <summary>
        /// Paints a 10 by 10 square straight onto groupBox2 through CreateGraphics, so the square
        /// is not kept when the group box repaints.
        /// </summary>
        private void DrawColoredRect(Color color, int x, int y)
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                using (Graphics gr = groupBox2.CreateGraphics())
                {
                    gr.FillRectangle(brush, new Rectangle(x, y, 10, 10));
                }
            }
        }

        /// <summary>
        /// The dotted border is drawn at width and height minus one because DrawRectangle covers
        /// pixels 0 through the given size, which keeps the right and bottom edges inside the
        /// bitmap.
        /// </summary>
        private void ClearColoredRect(PictureBox pb)
        {
            Bitmap oMemoryImage = new Bitmap(pb.Width, pb.Height);
            // From the memory image, create a Graphics object
            using (Graphics gr = Graphics.FromImage(oMemoryImage))
            {
                gr.Clear(Color.FromKnownColor(KnownColor.Control));

                using (Pen pen = new Pen(Color.FromKnownColor(KnownColor.ControlDark)))
                {
                    pen.DashStyle = DashStyle.Dot;
                    gr.DrawRectangle(pen, 0, 0, pb.Width - 1, pb.Height - 1);
                }
            }
            pb.Image = oMemoryImage;
        }

        /// <summary>
        /// Add plot graph and computation results in property grid control.
        /// </summary>
        /// <param name="graph"></param>
        /// <param name="flowResult"></param>
        private void AddDropDownPanel(GraphXY graph, FlowMeasureResult flowResult)
        {
            // The graph is 320 by 320, placed 17 pixels down below the panel header, and the grid
            // is 320 by 220 placed right under it at y 337. The panel height is therefore 320 +
            // 220 + 17 = 557.
            var dropDownPanel = new DropDownPanel();
            dropDownPanel.HeaderText = "ROI";
            dropDownPanel.AutoScroll = true;
            var propertyGrid = new PropertyGrid();

            dropDownPanel.Controls.Add(graph);
            dropDownPanel.Controls.Add(propertyGrid);

            Point location = new Point(1, 17);
            Size graphSizes = new Size(320, 320);            
            graph.Size = graphSizes;
            graph.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
            graph.XLabel = "Time (milisecond)";
            graph.YLabel = "Average\nFlow\nRate (ml/s)";
            graph.Title = "Flow Rate over Time";
            graph.XAuto = true;
            graph.YAuto = true;

            propertyGrid.Size = new Size(graphSizes.Width, 220);
            propertyGrid.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
            propertyGrid.PropertySort = PropertySort.Categorized;
            propertyGrid.ToolbarVisible = false;
            propertyGrid.ViewBackColor = SystemColors.ControlLight;
            // The struct is boxed into the grid here, so the grid shows the values as they were
            // when the panel was built.
            propertyGrid.SelectedObject = flowResult;
            propertyGrid.HelpVisible = false;
            propertyGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.0F);            
            propertyGrid.ExpandAllGridItems();
            propertyGrid.VerticalScroll.Visible = true;

            dropDownPanel.Size = new Size(graph.Width, graph.Height + propertyGrid.Height+ location.Y);
            graph.Location = location;
            propertyGrid.Location = new Point(0, location.Y + graph.Height);
            dropDownPanel.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
            dropDownPanel.RoundedCorners = false;

            if (dropDownPanel.Controls.Count > 0)
            {
                _dropDownPanelList.AddPanel(dropDownPanel);
            }           
        }

        /// <summary>
        /// 한 ROI에 대해 계산해서 curve을 만들정도의 정보를 모읍시다.
        /// </summary>
        private List<SeriesXYCurve> ComputeSeriesFlow(AnnotationDrawing ROIannotation, IEnumerable<AnnotationDrawing> refAnnotations, List<AnnotationDrawing> exAnnotations,
                ImageDicomFileDocumentViewModel annotationImage, CalculationParam calcParam, out FlowMeasureResult flowResult)
        {
            // For one ROI, walks the cardiac block of _newSeries that contains the annotated
            // image. For each image at the same slice location it takes ROI statistics, subtracts
            // a baseline and scales to velocity. It returns the flow curve and the velocity curve
            // with X in milliseconds, or null when CardiacNumberOfImages is zero, and fills
            // flowResult from the integrated positive and negative flow.
            flowResult = new FlowMeasureResult();

            // 그래프에서 색상을 ROI에서 color을 가져와 계산한다.
            SeriesXYCurve seriesVelocity = new SeriesXYCurve();
            seriesVelocity.Color = Color.FromArgb(ROIannotation.ColorARGB);
            seriesVelocity.Label = "ml/sec";

            SeriesXYCurve seriesAreaUnderCurve = new SeriesXYCurve();
            seriesAreaUnderCurve.Color = Color.Purple;

            SeriesXYCurve seriesPositiveAreaUnderCurve = new SeriesXYCurve();
            seriesPositiveAreaUnderCurve.Color = Color.Orange;

            SeriesXYCurve seriesLineVenc = new SeriesXYCurve();
            seriesLineVenc.Color = Color.Green;
            seriesLineVenc.Label = "cm/sec";

            // area ends up as the ROI area of the first matched image, or of later images while
            // the previous time stays at zero; every flow point uses it.
            float area = 0f;
            float minimum = float.MaxValue;
            float maximum = float.MinValue;
            float lastInstanceTime = 0f;
            float timeInterval = 0f;
            float pixelValue = 0f;
            float posValue = 0f;
            float negValue = 0f;
            float avgValue = 0f;
            float avgVelocity = 0f;
            // Fixed per call; for example, a ModalityVendor.SIEMENS Venc of 150 gives 150 / 2048,
            // roughly 0.0732 velocity units per pixel unit.
            float pixelScale2Velo = GetPixelScaleToVelocity(calcParam);
            int instanceNum = annotationImage.Model.DocumentData.InstanceNumber;

            int totalblockNum = annotationImage.CardiacNumberOfImages;

            if (totalblockNum == 0)
            {
                return null;
            }

            // With a first phase index of 20 and 20 images per cycle, the loop covers indices 20
            // through 39.
            var firstPhaseImageNumber = RoiOverTime.CalculateFirstPhaseImageNumber(_newSeries, annotationImage);
            var lastPhaseImageNumber = firstPhaseImageNumber + totalblockNum - 1;

            // magnitude와 phase가 일치하는가
            if (!HasMatchingPhaseAndMagnitude(_newSeries, firstPhaseImageNumber, totalblockNum))
            {
                // Only this method's copy of calcParam and the checkbox change, so later ROIs in
                // the same Compute still receive the caller's original flag.
                if (calcParam.ContainBothMagAndPhase)
                {
                    calcParam.ContainBothMagAndPhase = false;
                    _checkBox_magNphase.Checked = false;
                }
            }            

            // With a single image per cycle, the range becomes the two indices before and at the
            // instance number; instance number 7 gives indices 6 and 7.
            if (lastPhaseImageNumber == firstPhaseImageNumber)
            {
                firstPhaseImageNumber = instanceNum-1;
                lastPhaseImageNumber = instanceNum;
            }            


            int eachblockImageIdx = 0;
            List<float> posValuesList = new List<float>();
            List<float> timeList = new List<float>();
            List<float> posAreasList = new List<float>();
            List<float> negAreasList = new List<float>();
            float[] timeIntervalArray = new float[totalblockNum];
            int timeIntervalIdx = 0;
            
            for (int phaseImageNumber = firstPhaseImageNumber; phaseImageNumber <= lastPhaseImageNumber; phaseImageNumber++)
            {
                var phaseImageDocument = _newSeries[phaseImageNumber].ImageView.DicomImage;

                ImageDicomFileDocumentViewModel magImageDocument = phaseImageDocument;

                // The magnitude image is expected one full block later; phase index 23 with 20
                // images per cycle reads index 43, and a failed read skips that phase image
                // entirely.
                if (calcParam.ContainBothMagAndPhase)  // coupled file
                {
                    try
                    {
                        magImageDocument = _newSeries[phaseImageNumber + totalblockNum].ImageView.DicomImage;
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }

                // Exact float comparison: only images whose SliceLocation equals the annotated
                // image's contribute points.
                if (phaseImageDocument.SliceLocation == annotationImage.SliceLocation)
                {
                    Predicate<float> filter = null;

                    // time(ms), minimum, median, maximum
                    ROICalculation roiCalcResult = ROIannotation.GetROICalculationForFlow(phaseImageDocument, magImageDocument, 0, exAnnotations, calcParam.MagMask_GE, filter);

                    // The baseline is the mean of the reference ROIs' averages on this phase
                    // image. Without references, ModalityVendor.SIEMENS uses 2048, and every other
                    // vendor keeps the previous value, which starts at zero.
                    if (refAnnotations != null && refAnnotations.Count() > 0)
                    {
                        avgValue = 0f;
                        foreach (var refAnnotation in refAnnotations)
                        {
                            ROICalculation refRoiCalcResult = refAnnotation.GetROICalculationForFlow(phaseImageDocument, magImageDocument, 0, null, calcParam.MagMask_GE, filter);
                            avgValue += refRoiCalcResult.Average;
                        }

                        avgValue = avgValue / refAnnotations.Count();
                    }
                    else if (calcParam.ModalityVendor == ModalityVendor.SIEMENS)
                    {                        
                        avgValue = 2048.0f;
                    }
                    

                    // get time interval
                    float curInstanceTime = 0f;
                    // TimeSequence is divided by 1000 here and the curve X values are multiplied
                    // by 1000 again before returning; without a time sequence, the running match
                    // count serves as time.
                    if (phaseImageDocument.HasTimeSequence)
                    {
                        curInstanceTime = phaseImageDocument.TimeSequence / 1000.0f;
                    }
                    else
                    {
                        curInstanceTime = eachblockImageIdx;
                    }
                    
                    timeList.Add(curInstanceTime);

                    // The mean, the negative-side mean and the positive-side mean are all measured
                    // from the same baseline before scaling.
                    pixelValue = roiCalcResult.Average - avgValue;

                    negValue = roiCalcResult.NegAvg - avgValue;

                    posValue = roiCalcResult.PosAvg - avgValue;

                    pixelValue *= pixelScale2Velo;

                    // unit_pixelValue1 is the scaled negative-side mean and unit_pixelValue2 the
                    // scaled positive-side mean.
                    float unit_pixelValue1 = negValue * pixelScale2Velo;
                    float unit_pixelValue2 = posValue * pixelScale2Velo;
                    minimum = (roiCalcResult.Min < minimum) ? roiCalcResult.Min : minimum;
                    maximum = (roiCalcResult.Max > maximum) ? roiCalcResult.Max : maximum;
                    
                    posValuesList.Add(pixelValue);

                    // posArea_calc is built from the negative side and NegPercent, while
                    // negAdjust_calc is built from the positive side and PosPercent; both are
                    // multiplied by the ROI area.
                    float posArea_calc = unit_pixelValue1 * roiCalcResult.NegPercent * roiCalcResult.Area;
                    float negAdjust_calc = unit_pixelValue2 * roiCalcResult.PosPercent * roiCalcResult.Area;
                    
                    // If the negative mean is not below zero, the negative entry is 0 and that
                    // mean is added to the positive term. With unit values 0.5 and 3, PosPercent
                    // 0.8 and area 2, the negative entry is 0 and the positive entry is 3 * 0.8 *
                    // 2 + 0.5 = 5.3.
                    if (unit_pixelValue1 < 0)
                    {
                        negAreasList.Add(posArea_calc);
                    }
                    else
                    {
                        // adjust 1
                        negAreasList.Add(0f);
                        negAdjust_calc = negAdjust_calc + unit_pixelValue1;
                    }

                    // If the positive mean is not above zero, the positive entry is 0 and the
                    // positive term is folded into the negative entry just added, so each image
                    // adds exactly one entry to each list.
                    if (unit_pixelValue2 > 0)
                    {
                        posAreasList.Add(negAdjust_calc);
                    }
                    else
                    {
                        // adjust 2
                        posAreasList.Add(0f);
                        negAreasList[negAreasList.Count - 1] += negAdjust_calc;
                    }


                    // timeInterval holds the previous image's time, so with times 0, 0.04 and 0.08
                    // the area is read on the first two images and differences are recorded from
                    // the third onward.
                    if (timeInterval == 0f)
                    {
                        area = roiCalcResult.Area;
                    }
                    else
                    {
                        if(curInstanceTime >= timeInterval)
                        {
                            float diff = curInstanceTime - timeInterval;
                            timeIntervalArray[timeIntervalIdx] = diff;
                            timeIntervalIdx++;
                        }                        
                    }
                    
                    // Flow is the velocity times the area held at that point; for example, a
                    // velocity of 20 with an area of 1.5 plots 30.
                    seriesVelocity.Points.Add(new PointF(curInstanceTime, pixelValue * area));
                    seriesAreaUnderCurve.Points.Add(new PointF(curInstanceTime, negAreasList.Last()));
                    seriesPositiveAreaUnderCurve.Points.Add(new PointF(curInstanceTime, posAreasList.Last()));
                    seriesLineVenc.Points.Add(new PointF(curInstanceTime, pixelValue));

                    if(curInstanceTime > lastInstanceTime)
                    {
                        lastInstanceTime = curInstanceTime;
                    }
                    timeInterval = curInstanceTime;
                    eachblockImageIdx++;
                }
            }

            // The mean velocity is taken before the lists are closed into a cycle by repeating the
            // first value one time step past the last. Times 0, 0.04 … 0.76 gain 0.80. Reading
            // timeList[1] here means this step expects at least two matched images.
            if (posValuesList.Count > 0)
            {
                avgVelocity = posValuesList.Sum() / posValuesList.Count;

                posValuesList.Add(posValuesList[0]);
                timeList.Add(timeList.Last() + timeList[1] - timeList[0]);
                negAreasList.Add(negAreasList[0]);
                posAreasList.Add(posAreasList[0]);
            }

            // Flips both curves and negates and swaps the flow lists; the extremes also swap and
            // negate, so a minimum of -300 and maximum of 500 become -500 and 300.
            if (calcParam.Invert)
            {
                InvertCurve(seriesVelocity);
                InvertCurve(seriesLineVenc);

                InvertData(ref negAreasList, ref posAreasList);
                float tmp = maximum;
                maximum = -minimum;
                minimum = -tmp;
                avgVelocity = -avgVelocity;
            }

            // Time integration of flow curve within stroke area            
            double areaUnderCurvePositive = RoiOverTime.ComputeOverallAreaUnderCurve(posAreasList.ToArray(), timeList.ToArray());
            double areaUnderCurveNegative = RoiOverTime.ComputeOverallAreaUnderCurve(negAreasList.ToArray(), timeList.ToArray());

            // The negative list holds values of zero or below, so adding its integral subtracts
            // backward flow from forward flow.
            double netVol = areaUnderCurvePositive + areaUnderCurveNegative;

            // The per-minute volumes multiply the per-beat integrals by HeartRate, and the average
            // flow rate multiplies the mean velocity by the held ROI area.
            flowResult.Venc = calcParam.Venc;
            flowResult.HeartRate = annotationImage.HeartRate;
            flowResult.Area = area;
            flowResult.NetVolumePerBeat = netVol;
            flowResult.AvgVelocityPerBeat = avgVelocity;
            flowResult.AvgFlowRatePerBeat = avgVelocity * flowResult.Area;
            flowResult.NetVolume = netVol * flowResult.HeartRate;
            flowResult.PositiveVolume = areaUnderCurvePositive * flowResult.HeartRate;
            flowResult.NegativeVolume = areaUnderCurveNegative * flowResult.HeartRate;
            // The peaks scale the raw minimum and maximum pixel values, without subtracting the
            // baseline used for the curves.
            flowResult.PeakPositiveVelocity = maximum * pixelScale2Velo;

            flowResult.PeakNegativeVelocity = minimum * pixelScale2Velo;
            

            // 3. generate graphXY object with seriesXY
            List<SeriesXYCurve> plotCurveList = new List<SeriesXYCurve>();

            // Only the flow and velocity curves are returned, in that order, with X converted to
            // milliseconds; StartFlowCalculation treats index 0 as the flow curve.
            if (seriesVelocity.Points.Count > 0)
            {
                
                for (int i = 0, len = seriesVelocity.Points.Count; i < len; i++)
                {
                    PointF pt = seriesVelocity.Points[i];
                    seriesVelocity.Points[i] = new PointF(pt.X * 1000f, pt.Y);                    
                }

                plotCurveList.Add(seriesVelocity);
            }

            if (seriesLineVenc.Points.Count > 0)
            {
                for (int i = 0, len = seriesLineVenc.Points.Count; i < len; i++)
                {
                    PointF pt = seriesLineVenc.Points[i];
                    seriesLineVenc.Points[i] = new PointF(pt.X * 1000f, pt.Y);
                }
                plotCurveList.Add(seriesLineVenc);
            }
                        
            return plotCurveList;

        }

        /// <summary>
        /// Determine whether a current series has both magnitude and phase document.
        /// </summary>
        /// <returns></returns>
        private bool HasMatchingPhaseAndMagnitude(DisplaySetDocumentViewModel dsDVM, int start, int total)
        {
            // Compares the TimeSequence of each image in the block with the image one block later;
            // start 0 and total 20 checks 0 against 20 up to 19 against 39. Any mismatch or any
            // exception, such as an index past the end, returns false.
            bool hasMatch = true;
            for (int i = start; i < start + total; i++)
            {
                try
                {
                    if (dsDVM[i].ImageView.DicomImage.TimeSequence != dsDVM[i + total].ImageView.DicomImage.TimeSequence)
                    {
                        hasMatch = false;
                        break;
                    }
                }
                catch (Exception)
                {
                    hasMatch = false;
                    break;
                }
            }

            return hasMatch;
        }

        /// <summary>
        /// To draw velocities, the pixel values within roi should be nomalized based on Venc. Follow the below manual.
        /// GE : To convert the phase pixel values to velocity values, first divide the pixel values by 2pi. Then multiply the resulting fractional value by the encoding velocity value in the VENC filed for the phase map.
        /// SIEMENS : has a linear relationship between the maximum velocity of -Venc/+Venc to image pixel intensity range of -2048/+2047 that corresponds to the left side of the lookup table.
        /// </summary>
        /// <param name="cp"></param>
        /// <returns></returns>
        private float GetPixelScaleToVelocity(CalculationParam cp)
        {
            // ModalityVendor.GE with the mask gives Venc / (π · VencScale_GE) for velocity; a Venc
            // of 150 and a scale of 1000 give about 0.0477. Plot Phase gives 1 / VencScale_GE
            // instead. ModalityVendor.SIEMENS gives Venc / 2048, so a pixel 1024 above the
            // baseline at Venc 150 becomes 75. Every other case uses 1.
            float scale = 0.0f;
            switch (cp.ModalityVendor)
            {
                case ModalityVendor.GE:
                    if (cp.MagMask_GE)
                    {
                        // not showing phase specially, phase pixel value should be mapped to Venc value
                        if (_shouldShowPhase == false)
                        {
                            scale = cp.Venc / (float)(Math.PI * cp.VencScale_GE);
                        }
                        // for showing pahse part, ex:[-2048,2048] -> [-1,1], just normalizing
                        else
                        {
                            scale = 1.0f / cp.VencScale_GE;
                        }
                    }
                    else
                    {
                        scale = 1.0f;
                    }
                    break;
                case ModalityVendor.SIEMENS:                    
                    scale = cp.Venc / 2048f;
                    break;
                default:
                    scale = 1.0f;
                    break;
            }
            return scale;
        }

        /// <summary>
        /// Negative와 positive adjustment를 기존에 계산한 것에서 단순하게 -1을 곱하는 방식으로 사용한다.
        /// </summary>        
        private void InvertData(ref List<float> negValuesList, ref List<float> posValuesList)
        {
            // Negates both lists and swaps them, which is why ref is needed: negative [-2, 0] and
            // positive [0, 5] become positive [2, 0] and negative [0, -5].
            float[] tempPosValues = InvertData(negValuesList.ToArray());
            float[] tempNegValues = InvertData(posValuesList.ToArray());
            posValuesList = tempPosValues.ToList();
            negValuesList = tempNegValues.ToList();
        }

        /// <summary>
        /// Returns a new array with every element negated and leaves the input untouched.
        /// </summary>
        private float[] InvertData(float[] values)
        {
            float[] output = new float[values.Length];

            for (int i = 0, len = values.Length; i < len; i++)
            {
                output[i] = -values[i];
            }

            return output;
        }

        /// <summary>
        /// Negates Y in place and keeps each X, so the time axis is unchanged.
        /// </summary>
        private void InvertCurve(SeriesXYCurve curve)
        {
            for (int i = 0, len = curve.Points.Count; i < len; i++)
            {
                var oldPoint = curve.Points[i];
                curve.Points[i] = new PointF(oldPoint.X, -oldPoint.Y);
            }
        }

        /// <summary>
        /// For each panel, takes its first GraphXY child and processes each series, which is
        /// assumed to be a SeriesXYCurve. Y values are rotated by OffsetPhases while each slot
        /// keeps its X, and they are negated when the requested inversion differs from _isInverted.
        /// Then _isInverted is toggled once, after all panels are done.
        /// </summary>
        private void ApplyParamsToGraph(CalculationParam param)
        {
            bool invertApplied = false;

            foreach (DropDownPanel panel in _dropDownPanelList.Panels)
            {
                GraphXY curGraphXY = null;
                foreach (Control c in panel.Controls)
                {
                    if (c is GraphXY)
                    {
                        curGraphXY = c as GraphXY;
                        break;
                    }
                }

                if (curGraphXY != null && curGraphXY.Series != null)
                {
                    foreach (SeriesXYBase curSeriesBase in curGraphXY.Series)
                    {
                        SeriesXYCurve curSeries = curSeriesBase as SeriesXYCurve;
                        var oriPoints = curSeries.Points;
                        var points = oriPoints.ToArray();

                        // The modulo with len added once handles negative offsets down to -len.
                        if (param.OffsetPhases != 0)
                        {
                            for (int i = 0, len = oriPoints.Count; i < len; i++)
                            {
                                // With 4 points, an offset of 1 and Y values [a, b, c, d], point i
                                // moves to slot i + 1, giving [d, a, b, c] on the same times.
                                int offsetIdx = (i + param.OffsetPhases + len) % len;
                                float time = oriPoints[offsetIdx].X;

                                points[offsetIdx] = new PointF(time, oriPoints[i].Y);
                            }
                        }

                        // 'this._isInverted' means whether the user inverted the current graph or not. And it is combined
                        // with the calculation parameter flag to determine whether the graph should be applied the inversion.
                        if ((param.Invert == true && _isInverted == false) || (param.Invert == false && _isInverted == true))
                        {
                            // Negation happens after the rotation and is applied to the rotated
                            // copy, so both settings take effect in one pass.
                            invertApplied = true;
                            for (int i = 0; i < points.Length; i++)
                            {
                                points[i] = new PointF(points[i].X, -points[i].Y);
                            }
                        }

                        curSeries.Points = points.ToList();
                    }

                    curGraphXY.Invalidate();
                }
            }

            if (invertApplied)
            {
                _isInverted = !_isInverted;
            }
        }

        /// <summary>
        /// Tries the ModalityVendor.GE properties of the first image in _newSeries and falls back
        /// to ModalityVendor.SIEMENS if any of them throws. If that fallback throws too, the
        /// exception reaches the caller, which shows the flow error or lets it escape from Unwrap.
        /// </summary>
        private CalculationParam GetCalcParams()
        {
            CalculationParam calcParam = GetUserInputParams();

            // 6.8버전처럼 조영제(?)에 맞춰서 pos와 neg로 구분하지는 않고
            // magnitude image의 each box에서 min~neg, pos~max로 계산하는 방식
            ImageDicomFileDocumentViewModel dfdvm = _newSeries[0].ImageView.DicomImage;

            try
            {
                // GE
                calcParam.Venc = dfdvm.Venc_GE;
                calcParam.VencScale_GE = dfdvm.VencScale_GE;                
                calcParam.MagMask_GE = dfdvm.MagMask_GE;
                calcParam.ModalityVendor = ModalityVendor.GE;                
            }
            catch
            {
                try
                {
                    // SIEMENS
                    calcParam.Venc = dfdvm.Venc_SIEMENS;                                                            
                    calcParam.ModalityVendor = ModalityVendor.SIEMENS;
                }
                catch
                {
                    throw;
                }
            }

            return calcParam;
        }

        
        /// <summary>
        /// Reading also stores the numeric value, so each call consumes the offset change: after
        /// moving from 3 to 5, the first call returns 2 and an immediate second call returns 0. The
        /// vessel type comes from the first checked radio button in the group's control order.
        /// </summary>
        private CalculationParam GetUserInputParams()
        {
            CalculationParam calcParam = new CalculationParam();            
            calcParam.Invert = _chkboxInvert.Checked;
            calcParam.OffsetPhases = (int)_numOffsetPhase.Value - _offsetPhaseLast;
            calcParam.ContainBothMagAndPhase = _checkBox_magNphase.Checked;
            _offsetPhaseLast = (int)_numOffsetPhase.Value;

            foreach (var control in _groupBoxVesselType.Controls)
            {
                RadioButton radioBtn = control as RadioButton;
                if (radioBtn != null && radioBtn.Checked)
                {
                    calcParam.VesselType = (VesselType)radioBtn.Tag;
                    break;
                }
            }
            
            return calcParam;
        }

        /// <summary>
        /// Ignores the passed offset and recomputes it from the curve's own points. A positive
        /// offset returns a rotated copy and zero returns a plain copy; a null curve returns null,
        /// and the caller then keeps the original points.
        /// </summary>
        private PointF[] ShiftCurveWithOffset(SeriesXYCurve curve, int offset)
        {
            PointF[] points = null;

            if (curve != null)
            {
                offset = ComputeInitialBestOffset(curve.Points);
                if (offset > 0)
                {                    
                    int len = curve.Points.Count;
                    points = new PointF[len];
                    for (int i = 0; i < len; i++)
                    {                        
                        {
                            int offsetIdx = (i + offset + len) % len;
                            float time = curve.Points[offsetIdx].X;

                            points[offsetIdx] = new PointF(time, curve.Points[i].Y);
                        }
                    }

                }
                else if (offset == 0)
                {
                    points = curve.Points.ToArray();
                }
            }

            return points;
        }

        /// <summary>
        /// Get an offset value for adjusting skewed phase images based on original raw values. The skewed phase images
        /// 'phaseImageDoc'are associated with the Y-axis values of points whose X-axis values are corresponding time values.
        /// </summary>
        /// <param name="pts"></param>
        /// <returns></returns>
        private int ComputeInitialBestOffset(List<PointF> pts)
        {
            // Finds the largest Y among all points except the last, then walks backward cyclically
            // from it until it reaches a positive point whose predecessor has the opposite sign.
            // The result is the count minus that index. Y values [-1, 2, 5, 3, -2] peak at index
            // 2, the walk stops at index 1, and the offset is 5 - 1 = 4, which rotates that rising
            // point to slot 0.
            int offset = 0;

            if (pts != null && pts.Count > 0)
            {
                int peakIndex = 0;                
                int phaseImageCount = pts.Count;

                for (int i = 0; i < phaseImageCount - 1; i++)
                {
                    if (pts[i].Y > pts[peakIndex].Y)
                    {
                        peakIndex = i;
                    }
                }

                // current peak index is the index of image which has maximum and magnitude. 
                int index = peakIndex;

                // x,y = time interval, value flow rate
                // 반대 사인의 수가 있으면 멈춘다. 그러나 실제 성판은 유량의 최대가 보유한 것과 가까우므로 간단히 실제 위치에 있다고 가정한다.
                do
                {
                    // Adding the count before the modulo makes the predecessor of index 0 the last
                    // point.
                    int lastIndex = (index - 1 + phaseImageCount) % phaseImageCount;

                    // Find signal change
                    float sign = pts[index].Y * pts[lastIndex].Y;
                    // A product below zero means the two neighbours differ in sign; zero values
                    // never stop the walk.
                    if (pts[index].Y > 0 && sign < 0)
                    {
                        // 피크포인트를 찾았다. 남은 offset값을 반환한다.
                        offset = phaseImageCount - index;
                        break;
                    }
                    else
                    {
                        index = lastIndex;
                    }

                } while (index != peakIndex);
            }

            return offset;
        }

        /// <summary>
        /// ROI set에서 unwrap을 수행합니다.
        /// </summary>
        /// <param name="calcParam"></param>
        private void StartUnwrapRegion(CalculationParam calcParam)
        {            
            // Unwraps each plain ROI on each annotated image of the new series; exceptions from
            // DoUnwrap, such as a missing cardiac count, stop the loop and reach the caller.
            foreach (ImageDocumentViewModel imageDocument in _newSeries)
            {
                if (imageDocument.ImageView.HasAnnotations)
                {
                    foreach (AnnotationReference annoRef in imageDocument.ImageView.AnnotationReferences)
                    {
                        AnnotationDrawing anno = annoRef.Annotation as AnnotationDrawing;

                        if (anno != null)
                        {
                            if (anno.IsExcluded == false && anno.IsReference == false)
                            {
                                DoUnwrap(imageDocument.ImageView.DicomImage, anno, calcParam);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 1) ROI set을 읽는다.
        /// 2) ROI 영역매다 계산을 한다.
        /// 
        /// </summary>
        /// <param name="idfdvm"></param>
        /// <param name="annotation"></param>
        /// <param name="calcParam"></param>
        private void DoUnwrap(ImageDicomFileDocumentViewModel idfdvm, AnnotationDrawing annotation, CalculationParam calcParam)
        {
            // Throws unless the image has a positive cardiac image count and each phase image has
            // a magnitude image with the same time one block later. It then applies the
            // vessel-specific aliasing rule to the ROI on each phase image at the same slice
            // location.
            int totalblockNum = idfdvm.CardiacNumberOfImages;
            if (totalblockNum <= 0)
            {
                throw new InvalidOperationException("There is no Cardiac Cycle info");
            }
            
            var firstPhaseImageNumber = RoiOverTime.CalculateFirstPhaseImageNumber(_newSeries, idfdvm);
            var lastPhaseImageNumber = firstPhaseImageNumber + totalblockNum - 1;
            
            if (!HasMatchingPhaseAndMagnitude(_newSeries, firstPhaseImageNumber, totalblockNum))
            {                
                throw new Exception("There is no corresponding magnitude image for every phase image.");
            }

            VesselType vesselType = calcParam.VesselType;
            float unwrapOffset = 6.2831855f;
            double phaseThresholdPos = 0.9424777960769379;
            double phaseThresholdNeg = -0.9424777960769379;
            Predicate<float> isAliased;
            Func<float, float> computeTruePhase;

            // ARTERY treats phases at or above the positive threshold as aliased and subtracts
            // unwrapOffset, so 1.0 becomes 1.0 - 6.2831855 = -5.2831855. VEIN treats phases at or
            // below the negative threshold as aliased and adds unwrapOffset. CSF and OTHER never
            // report aliasing.
            switch (vesselType)
            {
                case VesselType.ARTERY:
                    isAliased = (ph) => ph >= phaseThresholdPos;
                    computeTruePhase = (orgPh) => orgPh - unwrapOffset;
                    break;
                case VesselType.VEIN:
                    isAliased = (ph) => ph <= phaseThresholdNeg;
                    computeTruePhase = (orgPh) => orgPh + unwrapOffset;
                    break;
                default:
                    isAliased = (ph) => false;
                    computeTruePhase = (orgPh) => orgPh;
                    break;
            }

            // The lambda captures the chosen rule so UnwrapPhase can test and correct each pixel
            // through one delegate.
            DicomImageView.CheckPhaseAliasingDelegate checkPhaseAlias =
                (float phase, out float phaseNew) => ChangePhaseValue(phase, isAliased, computeTruePhase, out phaseNew);
            
            for (int i = firstPhaseImageNumber; i <= lastPhaseImageNumber; i++)
            {                
                var phaseImageDocumentViewModel = _newSeries[i];
                var phaseImageDocument = phaseImageDocumentViewModel.ImageView.DicomImage;
                // The magnitude image is read from one block later without a guard;
                // HasMatchingPhaseAndMagnitude has already checked that these indices exist.
                var magImageDocument = _newSeries[i + totalblockNum].ImageView.DicomImage;

                if (phaseImageDocument.SliceLocation == idfdvm.SliceLocation)
                {
                    Predicate<float> filter = null;
                                        
                    // VencScale_GE is passed as stored in calcParam, which GetCalcParams only
                    // fills in the ModalityVendor.GE branch.
                    phaseImageDocumentViewModel.ImageView.UnwrapPhase(annotation, phaseImageDocument, magImageDocument, 0, filter, calcParam.VencScale_GE, checkPhaseAlias);
                }
            }
        }

        public static unsafe void Unwrap(AnnotationDrawing annotation, ImageDicomFileDocumentViewModel phaseImage, ImageDicomFileDocumentViewModel magnitudeImage, int frameNumber, Predicate<float> valueFilter, float vencScale, DicomImageView.CheckPhaseAliasingDelegate checkPhaseAliasingDel)
        {
            // Scans the ROI's bounding box, grown by one pixel and clipped to the image. For each
            // pixel inside the ROI region that passes the optional filter, the phase is divided by
            // magnitude and scale, and the value is written back only when the aliasing delegate
            // reports a change.
            GraphicsPath roiGraphics = annotation.GetROIPath();

            RectangleF bounds = roiGraphics.GetBounds();
            // Bounds of (10.2, 20.5) to (30.7, 40.1) grow to (9.2, 19.5) to (31.7, 41.1), so the x
            // loop below runs from 9 through 31.
            bounds.Inflate(1, 1);
            bounds = RectangleF.Intersect(bounds, new RectangleF(0, 0, phaseImage.Width, phaseImage.Height));
            Region region = new Region(roiGraphics);
            Predicate<Point> calculationFilter = (point) =>
            {
                return region.IsVisible(point);
            };
            // Both buffers are read once; each pixel is read before it is written and only at its
            // own position, so a write never changes a value still to be read.
            byte[] rawPixelPhase = phaseImage.GetPixelData(frameNumber).GetPixelDataBuffer(false);
            byte[] rawPixelMagnitude = magnitudeImage.GetPixelData(frameNumber).GetPixelDataBuffer(false);

            Point curPoint;

            int phaseWidth = phaseImage.Width;
                                                
            float newValue;

            // Pins the phase buffer so it can be addressed as 16-bit samples with a row stride
            // equal to the image width.
            fixed (byte* pin = rawPixelPhase)
            {
                short* pixelPtr = (short*)pin;

                for (int x = (int)bounds.Left; x < (int)bounds.Right + 1; x++)
                {
                    for (int y = (int)bounds.Top; y < (int)bounds.Bottom + 1; y++)
                    {
                        float curPhase = phaseImage.GetPixelValue(rawPixelPhase, x, y);

                        float curMagnitude = magnitudeImage.GetPixelValue(rawPixelMagnitude, x, y);

                        curPoint = new Point(x, y);

                        if (calculationFilter(curPoint) && ((valueFilter != null && valueFilter(curPhase)) || valueFilter == null))
                        {
                            float flow = curPhase / curMagnitude / vencScale;

                            if (checkPhaseAliasingDel(flow, out newValue))
                            {

                                // Reverses the division, so the stored value is the corrected
                                // ratio times magnitude and scale, truncated toward zero and cast
                                // to short.
                                int temp = (int)(newValue * curMagnitude * vencScale);

                                pixelPtr[(y) * phaseWidth + x] = (short)(temp);
                            }
                            else
                            {
                                // skip
                                continue;
                            }
                        }
                        else
                        {
                            // skip
                            continue;
                        }
                    }
                }

            }

            // The edited buffer is written back into the frame, which makes the unwrapped values
            // visible to later reads of this image.
            phaseImage.GetPixelData(frameNumber).SetPixelDataBuffer(rawPixelPhase);
        }

        /// <summary>
        /// Returns whether the phase counted as aliased; when it did not, phaseNew equals the
        /// input, so callers can use it either way.
        /// </summary>
        private bool ChangePhaseValue(float phase, Predicate<float> isAliased, Func<float, float> computeTruePhase, out float phaseNew)
        {
            bool changed = isAliased(phase);
            phaseNew = phase;
            if (changed)
            {
                phaseNew = computeTruePhase(phase);
            }

            return changed;
        }

        /// <summary>
        /// Returns GetCalcParams unchanged and rethrows its exceptions as they are.
        /// </summary>
        private CalculationParam RetrieveFlowParamsFromImage()
        {
            try
            {
                return GetCalcParams();
            }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Uses the first source image's window width and center; an empty series passes 0 for both
        /// to the selection box.
        /// </summary>
        private void ChangeWindowLevel(DisplaySetDocumentViewModel sourceSeries)
        {
            int width = 0;
            int level = 0;

            if (sourceSeries.ImageCount > 0)
            {
                width = sourceSeries[0].ImageView.WindowWidth;
                level = sourceSeries[0].ImageView.WindowCenter;                
            }

            if (_selectionImageBox != null)
            {
                _selectionImageBox.SetWindowAndLevel(width, level, true);
            }
        }               
        
        private void UpdateImagePanelSize()
        {
        }

        /// <summary>
        /// Returns a new default criteria object on every read.
        /// </summary>
        public WindowLevelCriteria WindowLevelCriteria
        {
            get { return new WindowLevelCriteria(); }
        }
    }
}
