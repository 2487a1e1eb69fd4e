/*
 * Loads an IECG wrapper and turns each waveform channel into a series for the ECGDisplayer. It
 * also fills the layout, seconds and millivolt combo boxes and puts the patient and study details
 * into the banner label and the info strip. StartSetup must run before most other members, because
 * it creates the lists, the layout map, the wrapper reference and the print document they read.
 * UpdateComboBoxes keeps the combo boxes in step with the displayer, and _updateMutex stops the
 * selection handlers from reacting while it changes them. For printing, the panel switches into
 * print format, lets RequestCreateGraphic subscribers draw into a fixed-size bitmap, restores
 * itself, and scales that bitmap onto the page.
 */
using Meltavex.PACS.Graphics.Drawing.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
    public partial class ECGPanel : UserControl
    {
        /// <summary>
        /// Builds only the designer controls, so StartSetup must be called before the panel is
        /// used.
        /// </summary>
        public ECGPanel()
        {
            InitializeComponent();
        }


        /// <summary>
        /// InitializeComponent has to come first because StartSetup writes to the designer-created
        /// controls.
        /// </summary>
        public ECGPanel(IECG waveformWrapper)
        {
            InitializeComponent();
            StartSetup(waveformWrapper);
        }

        /// <summary>
        /// These are the standard seconds choices. UpdateSecondsBox treats any combo item past this
        /// Count as one appended custom entry.
        /// </summary>
        private List<float> _times;
        /// <summary>
        /// These are the standard millivolt choices. UpdateVoltBox uses their Count the same way.
        /// </summary>
        private List<float> _volts;
        /// <summary>
        /// Maps each layout to its combo text. The layout handler finds the key by matching that
        /// text, so each text must be unique.
        /// </summary>
        private Dictionary<layoutECG, string> _layouts;
        private IECG _waveformWrapper;
        private PrintDocument _printDocument;
        /// <summary>
        /// Starts as Print in SetupForPrinting and is switched between Print and PrintReport by the
        /// print dialog. ECGPrintPageEvent reads it for every page.
        /// </summary>
        private ECGPrintState _printState;

        /// <summary>
        /// CreateGraphic raises this with the target bitmap as sender while the panel is in print
        /// format. With no subscriber the returned bitmap stays blank.
        /// </summary>
        public event EventHandler RequestCreateGraphic;

        //Just to detect the programatical changes in Combo (for Updating GUI sync)
        private int _updateMutex = 1;

        /// <summary>
        /// Copied from the wrapper in StartSetup. They sign the measurement notes and, during
        /// CreateGraphic, the reviewer line.
        /// </summary>
        public string CurrentUserFirstName { get; set; }
        public string CurrentUserLastName { get; set; }

        /// <summary>
        /// Base font for the toolbar controls. The bold banner font takes its family from it.
        /// </summary>
        Font _textFont = new Font(FontFamily.GenericSansSerif, 10.0F, FontStyle.Regular);

        /// <summary>
        /// Forwards to the displayer. The seconds and millivolt handlers set it from SecondsToZoom
        /// and MiliVoltsToZoom.
        /// </summary>
        public float Zoom
        {
            get { return _ecgDisplayer.Zoom; }
            set { _ecgDisplayer.Zoom = value; }
        }

        public float CurrentSecond
        {
            get { return _ecgDisplayer.CurrentSecond; }
            set { _ecgDisplayer.CurrentSecond = value; }
        }

        public float CurrentmVolt
        {
            get { return _ecgDisplayer.CurrentmVolt; }
            set { _ecgDisplayer.CurrentmVolt = value; }
        }

        /// <summary>
        /// The setter writes only when the value differs, so assigning the current value leaves the
        /// strip untouched.
        /// </summary>
        public bool ShouldSignAndSave
        {
            get { return _ecgInfoStrip.SignAndSaveChecked; }
            set {
                 if (_ecgInfoStrip.SignAndSaveChecked != value)
                    _ecgInfoStrip.SignAndSaveChecked = value;
                }
        }
        public bool CanSignAndSave
        {
            get { return (_ecgInfoStrip.CanSignAndSave); }
            set { _ecgInfoStrip.CanSignAndSave = value; }
        }
        public bool EditingNotes { get { return (_ecgInfoStrip.EditingNotes); } }

        public bool AlterationDetected { get { return (_ecgInfoStrip.AlterationDetected); } }

        public string NotesForReport { get { return _ecgInfoStrip.GetNotesForReport; } }

        /// <summary>
        /// Write-only pass-through to the displayer.
        /// </summary>
        public bool IsComparison { set { _ecgDisplayer.IsComparison = value; } }

        /// <summary>
        /// The tooltip starts as "hide" because the info row starts shown. The 14 pt bold font must
        /// be set before SetupInfoStrip measures the banner width, or the label would be sized for
        /// the wrong font.
        /// </summary>
        private void SetupPatientInfo()
        {
            _hideInfoToolTip.SetToolTip(_hideInfoButton, Strings.HideInformation);
            _prominentInfoTextBox.Font = new Font(_textFont.FontFamily, 14.0F, FontStyle.Bold);
        }

        /// <summary>
        /// Every page printed from this document goes through ECGPrintPageEvent. Landscape suits
        /// the wide 1056x816 bitmap CreateGraphic produces.
        /// </summary>
        private void SetupForPrinting()
        {
            _printState = ECGPrintState.Print;
            _printDocument = new PrintDocument();
            _printDocument.PrintPage += new PrintPageEventHandler(ECGPrintPageEvent);
            _printDocument.DefaultPageSettings.Landscape = true;
        }
        /// <summary>
        /// Only the toolbar labels, combo boxes, check boxes and mode buttons get the font; the two
        /// print buttons keep their designer font.
        /// </summary>
        private void SetFonts(Font font)
        {
            _layoutLabel.Font = font;
            _layoutComboBox.Font = font;
            _secondsLabel.Font = font;
            _secondsComboBox.Font = font;
            _voltsLabel.Font = font;
            _voltsComboBox.Font = font;
            _rhythmBeatButton.Font = font;
            _superimpositionButton.Font = font;
            _mSMeasureToolButton.Font = font;
            _uVMeasureToolButton.Font = font;
            _replayButton.Font = font;
            _calibrationPulseGroupBox.Font = font;
            _twiceuVCheckBox.Font = font;
            _halfuVCheckBox.Font = font;
        }

        /// <summary>
        /// The group box width is the measured caption plus 14 px, so it must run after SetFonts
        /// sets that font. The check box texts are appended to, so each further call adds the
        /// microvolt suffix again.
        /// </summary>
        public void SetupLabels()
        {
            _layoutLabel.Text = Strings.Layout;
            _secondsLabel.Text = Strings.Seconds;
            _voltsLabel.Text = Strings.mVolts;
            _calibrationPulseGroupBox.Text = Strings.CalibrationPulse;
            _calibrationPulseGroupBox.Width = TextRenderer.MeasureText(_calibrationPulseGroupBox.Text, _calibrationPulseGroupBox.Font).Width + 14;
            _twiceuVCheckBox.Text += $" {Strings.MicroVoltAbbrev}";
            _halfuVCheckBox.Text += $" {Strings.MicroVoltAbbrev}";
            _rhythmBeatButton.Text = Strings.RhythmBeat;
            _superimpositionButton.Text = Strings.Superimposition;
            _quickPrintToolTip.SetToolTip(_quickPrintButton, Strings.QuickPrint);
            _printPreviewAndOptionsToolTip.SetToolTip(_printPreviewAndOptionsButton, Strings.PrintPreviewAndPrintOptions);
        }

        /// <summary>
        /// Order matters. Load runs first because every later step reads the wrapper's data. The
        /// dropdown lists must exist before SetupGraph, whose UpdateComboBoxes call reads _times
        /// and _volts.
        /// </summary>
        public void StartSetup(IECG waveformWrapper)
        {
            _waveformWrapper = waveformWrapper;
            _waveformWrapper.Load();

            SetupPatientInfo();
            SetFonts(_textFont);

            SetupTimeVoltageDropdowns();
            SetupLabels();

            SetupGraph(_ecgDisplayer, _waveformWrapper);
            
            SetupInfoStrip("ECGInfoStrip",_ecgInfoStrip,_waveformWrapper);

            SetupForPrinting();

            CurrentUserFirstName = waveformWrapper.CurrentUserFirstName;
            CurrentUserLastName = waveformWrapper.CurrentUserLastName;

        }

        /// <summary>
        /// The series and _layouts are filled before the 3x4+1R text is looked up. SetupLayouts
        /// always adds that entry, so it becomes the first selection. Assigning SelectedIndex
        /// raises the layout handler, which applies the layout to the displayer.
        /// </summary>
        public void SetupGraph(ECGDisplayer ecg, IECG waveformWrapper)
        {
            SetECGDisplayData("ECGDisplayer",ecg,waveformWrapper);
            ecg.FinishSetup();

            //the Initially supported layout should be the default selection for the combo
            if (_layouts.ContainsKey(layoutECG.threebyfour1r))
            {
                _layoutComboBox.SelectedIndex = _layoutComboBox.Items.IndexOf(_layouts[layoutECG.threebyfour1r]);
            }

            UpdateComboBoxes();
        }
        /// <summary>
        /// Subscribes UpdateHandler so changes made inside the displayer resync the combo boxes.
        /// Each call adds another subscription.
        /// </summary>
        private ECGDisplayer SetECGDisplayData(string name, ECGDisplayer ecg, IECG waveformWrapper)
        {
            ecg.Location = new Point(3, 3);
            ecg.Name = name;
            ecg.UpdateHandler += (a, b) => UpdateComboBoxes();
            ecg.GraphBackgroundColor = Color.White;

            //Initial Setup

            int leads = 0;
            foreach (var wf in waveformWrapper.WaveformDatas)
            {
                //Setup Meta Data
                float sampleFreq = (float)wf.SampleFrequency;
                // Keeps the largest channel count of any single waveform, not the sum over
                // waveforms, and SetupLayouts chooses its options from it.
                leads = Math.Max(leads, wf.Channels.Count);

                //Set Up Series
                for (int i = 0; i < wf.Channels.Count; ++i)
                {
                    ECGWaveformData.WaveformChannel wfc = wf.Channels[i];

                    SeriesECG s = new SeriesECG(
                      wfc.label,
                      wf.SampleFrequency,
                      wfc.ChannelBaseline,
                      wfc.ChannelSensitivity,
                      wfc.ChannelSensitivityCorrectionFactor,
                      wf.DurationSeconds,
                      wfc.Filter,
                      wfc.NotchFilter
                    );
                    s.DoDrawZeroLine = false;

                    //Add Points with correct assumptions. 
                    for (int idx = 0; idx < wfc.Samples.Count; ++idx)
                    {
                        // Each sample becomes a point: x is the sample time in ms, y is (sample +
                        // baseline) * correction factor * sensitivity. For example, at 500 Hz
                        // index 250 gives 250 / 500 * 1000 = 500 ms, and sample 100 with baseline
                        // 0, factor 1 and sensitivity 2.5 gives y = 250.
                        float parsed = (float)wfc.Samples[idx];
                        float SecToMs_Multiplier = 1000.0f;
                        s.Points.Add(new PointF(
                            (float)((idx / sampleFreq) * SecToMs_Multiplier),
                            (parsed + wfc.ChannelBaseline) * wfc.ChannelSensitivityCorrectionFactor * wfc.ChannelSensitivity
                            ));
                    }

                    // Only an exact, case-sensitive "DERIVED" sends the channel to the derived
                    // series; any other value goes to the normal series.
                    if (wf.WaveformOriginality.Equals("DERIVED"))
                        ecg.AddDerivedSeries(s);
                    else
                        ecg.AddSeries(s);
                }
            }

            //Handle Viewing Modes derived from number of leads 
            SetupLayouts(leads);

            return ecg;
        }

        /// <summary>
        /// The banner text is appended to, so it relies on starting empty; Clear resets it. The
        /// date is the first entry of GetDates, formatted with the "g" pattern in Strings.Culture.
        /// Suspend and Resume batch the strip's relayout while all its sections are filled.
        /// </summary>
        private void SetupInfoStrip(string name, ECGInfoStrip ecgInfoStrip, IECG waveformWrapper)
        {
            ecgInfoStrip.SuspendLayout();

            _prominentInfoTextBox.Text += $"{Strings.Name}: {waveformWrapper.GeneralInfo.PatientName}    ";
            _prominentInfoTextBox.Text += $"{Strings.Date}: {waveformWrapper.GeneralInfo.GetDates()[0].ToString("g", Strings.Culture)}\t ";
            _prominentInfoTextBox.Text += $"{Strings.PatientID}: {waveformWrapper.GeneralInfo.PatientID}";

            // Sizes the label to the measured text so the whole line shows in the bold font.
            _prominentInfoTextBox.Width = TextRenderer.MeasureText(_prominentInfoTextBox.Text, _prominentInfoTextBox.Font).Width;

            ecgInfoStrip.Name = name;
            ecgInfoStrip.SetPatientInfo(waveformWrapper.GeneralInfo, waveformWrapper.GeneralInfo.GetDates());
            ecgInfoStrip.SetWaveformAnnotationInfo(waveformWrapper.AnnotationInfo.MeasurementDatas);
            ecgInfoStrip.SetNotes(waveformWrapper.Notes);
            ecgInfoStrip.SetReviewers(waveformWrapper.GeneralInfo.PhysiciansReadingStudy);
            ecgInfoStrip.SetReferringPhysician(waveformWrapper.GeneralInfo.ReferringPhysician);
            ecgInfoStrip.SetTechnicians(waveformWrapper.GeneralInfo.Technicians);

            ecgInfoStrip.ResumeLayout();
        }

        /// <summary>
        /// The 12-lead, 3x5 and 4x4 options are offered only with 15 or more channels; all other
        /// entries are always present. The combo box lists the texts in the order _layouts.Values
        /// yields them.
        /// </summary>
        private void SetupLayouts(int leads)
        {
            //Current Configuration for ECG Viewing
            _layouts = new Dictionary<layoutECG, string>()
            {
                { layoutECG.onelead, "1 " + Strings._lead},
                { layoutECG.twoleads, "2 " + Strings._leads},
                { layoutECG.threeleads, "3 " + Strings._leads},
                { layoutECG.fourleads, "4 " + Strings._leads},
                { layoutECG.fiveleads, "5 " + Strings._leads},
                { layoutECG.sixleads, "6 " + Strings._leads},
            };

            if (leads >= 15)
                _layouts.Add(layoutECG.twelveleads, "12 " + Strings._leads);

            _layouts.Add(layoutECG.allLeads, Strings.All);

            _layouts.Add(layoutECG.threebyfour, "3x4");
            _layouts.Add(layoutECG.threebyfour1r, "3x4+1R");
            _layouts.Add(layoutECG.threebyfour3r, "3x4+3R");

            if (leads >= 15)
            {
                _layouts.Add(layoutECG.threebyfive, "3x5");
                _layouts.Add(layoutECG.threebyfive1r, "3x5+1R");
                _layouts.Add(layoutECG.threebyfive3r, "3x5+3R");
                _layouts.Add(layoutECG.fourbyfour, "4x4");
                _layouts.Add(layoutECG.fourbyfour1r, "4x4+1R");
            }

            _layouts.Add(layoutECG.sixbytwo, "6x2");
            _layouts.Add(layoutECG.sixbytwo1r,"6x2+1R");
            _layouts.Add(layoutECG.onebytwelve3r, "1x12+3R");

            _layoutComboBox.Items.AddRange(_layouts.Values.ToArray());
        }

        /// <summary>
        /// The values are added as boxed floats. The Update boxes later find them with IndexOf,
        /// which needs an exact float match, so a displayer value of 1.2f matches but 1.19f gets
        /// its own entry.
        /// </summary>
        private void SetupTimeVoltageDropdowns()
        {
            _times = new List<float>() { 0.5f, 1.0f, 1.2f, 2.0f, 3.0f, 5.0f, 10.0f };
            _volts = new List<float>() { 1.0f, 2.0f, 3.0f, 4.0f, 5.0f, 6.0f, 7.0f, 8.0f };

            foreach (float time in _times)
                _secondsComboBox.Items.Add(time);

            foreach (float volt in _volts)
                _voltsComboBox.Items.Add(volt);
        }

        /// <summary>
        /// _updateMutex drops below 1 while the boxes are set here, so the seconds and millivolt
        /// handlers return at once instead of feeding the change back. Calls nest safely because
        /// each call restores the value it found. In strip view the replay button is only ever
        /// switched on here, when rhythm mode is active.
        /// </summary>
        private void UpdateComboBoxes()
        {
            _updateMutex--;
            //Check to make sure these exist, if not we're going to have to make them. 
            UpdateSecondsBox((_ecgDisplayer.SecondsForDisplay));
            UpdateVoltBox((_ecgDisplayer.MiliVoltsForDisplay));

            //Strip View is the Only view that uses these commands. 
            if (!ECGHelper.IsStripView(_ecgDisplayer.ECGLayout))
            {
                _secondsComboBox.Enabled = false;
                _voltsComboBox.Enabled = false;
                _replayButton.Enabled = false;
                _superimpositionButton.Enabled = false;
            }
            else
            {
                _secondsComboBox.Enabled = true;
                _voltsComboBox.Enabled = true;
                if (_ecgDisplayer.IsRhythm)
                    _replayButton.Enabled = true;
                _superimpositionButton.Enabled = true;
            }
            _updateMutex++;
        }

        /// <summary>
        /// If a custom entry was appended before, it is removed first, so at most one extra item
        /// exists. For example, 2.5 s is not a standard choice, so it is appended at index 7 and
        /// selected; a later 1.0 s removes it and selects index 1.
        /// </summary>
        private void UpdateSecondsBox(float seconds)
        {
            //OnDelete or change, remove the user editable item
            if (_times.Count < _secondsComboBox.Items.Count)
                _secondsComboBox.Items.RemoveAt(_secondsComboBox.Items.Count-1);

            int index = _secondsComboBox.Items.IndexOf(seconds);
            //If the seconds item can be represented by the available options, we don't need to add a third
            //item which represents the current Second from the ECG Graph. 
            if (index != -1)
            {
                _secondsComboBox.SelectedIndex = index;
            }
            else //Add an item to be compatible with Current Viewing. 
            {
                //If the item doesn't exist, add an item and set to that. 
                _secondsComboBox.Items.Add(seconds);
                _secondsComboBox.SelectedIndex = _secondsComboBox.Items.Count-1;
            }
        }

        /// <summary>
        /// Same rule as UpdateSecondsBox, applied to the millivolt list.
        /// </summary>
        private void UpdateVoltBox(float mvolts)
        {
            if (_volts.Count < _voltsComboBox.Items.Count)
                _voltsComboBox.Items.RemoveAt(_voltsComboBox.Items.Count-1);

            int index = _voltsComboBox.Items.IndexOf(mvolts);
            if (index != -1)
            {
                _voltsComboBox.SelectedIndex = index;
            }
            else
            {
                _voltsComboBox.Items.Add(mvolts);
                _voltsComboBox.SelectedIndex = _voltsComboBox.Items.Count-1;
            }
        }


        #region Base Handlers
        /// <summary>
        /// Not guarded by _updateMutex, so it also runs when SetupGraph sets the index from code.
        /// The selected text is mapped back to its layout key, then the other boxes and the
        /// calibration check boxes are resynced from the displayer.
        /// </summary>
        private void _layoutComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            _ecgDisplayer.ECGLayout = _layouts.FirstOrDefault(x => x.Value == (string)_layoutComboBox.Items[_layoutComboBox.SelectedIndex]).Key;
            UpdateComboBoxes();
            SetCalbrationPulseCheckboxes(_ecgDisplayer.CalibrationPulse);
        }

        private void _secondsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips empty selections and changes made by UpdateComboBoxes.
            if (_secondsComboBox.SelectedIndex == -1 || _updateMutex < 1) return;

            _updateMutex--;
            float newSec = (float)_secondsComboBox.Items[_secondsComboBox.SelectedIndex];
            if (this.CurrentSecond != newSec)
            {
                this.CurrentSecond = newSec;
                // The zoom is derived from the chosen seconds. The resync afterwards may replace a
                // custom entry with the value the displayer now reports.
                this.Zoom = _ecgDisplayer.SecondsToZoom(newSec);
                UpdateComboBoxes();
            }
            _updateMutex++;
        }
        private void _voltsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same guard as the seconds handler: no selection, or a programmatic change in
            // progress.
            if (_voltsComboBox.SelectedIndex == -1 || _updateMutex < 1) return;

            _updateMutex--;
            float newmVolt = (float)_voltsComboBox.Items[_voltsComboBox.SelectedIndex];
            if (this.CurrentmVolt != newmVolt)
            {
                this.CurrentmVolt = newmVolt;
                // The zoom is derived from the chosen millivolts, then the boxes are resynced to
                // what the displayer reports.
                this.Zoom = _ecgDisplayer.MiliVoltsToZoom(newmVolt);
                UpdateComboBoxes();
            }
            _updateMutex++;
        }

        #endregion
        #region Buttons
        private void _superimpositionButton_Click(object sender, EventArgs e)
        {
            // Toggling can change the view, so the box values and enabled states are resynced.
            _ecgDisplayer.ToggleSuperimposed();
            UpdateComboBoxes();
        }
        private void _rhythmBeatButton_Click(object sender, EventArgs e)
        {
            _ecgDisplayer.ToggleRhythmBeat();
            // Replay is available only when the displayer is both in rhythm mode and in strip
            // view.
            if (_ecgDisplayer.IsRhythm && _ecgDisplayer.IsStripView)
                _replayButton.Enabled = true;
            else _replayButton.Enabled = false;
        }
        private void _replayButton_Click(object sender, EventArgs e)
        {
            _ecgDisplayer.ToggleReplay();
        }
        /// <summary>
        /// Use the Caliper Tools 
        /// </summary>
        private void _mSMeasureToolButton_Click(object sender, EventArgs e)
        {
            _ecgDisplayer.AddMiliSecondsCaliper();
        }
        private void _uVMeasureToolButton_Click(object sender, EventArgs e)
        {
            _ecgDisplayer.AddMicroVoltCaliper();
        }
        private void superimposition_button_MouseHover(object sender, EventArgs e)
        {
            ToolTip toolTip1 = new ToolTip();
            toolTip1.SetToolTip(_superimpositionButton, Strings.Superimposition);
        }


        /// <summary>
        /// Unchecking the other box raises its handler first, which sees this box checked and
        /// leaves the pulse alone; then the pulse becomes 2. Clearing both boxes falls back to 1.
        /// </summary>
        private void _twiceuVCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (_twiceuVCheckBox.Checked)
            {
                _halfuVCheckBox.Checked = false;
                _ecgDisplayer.CalibrationPulse = 2.0f;
            }

            else
                if (!_twiceuVCheckBox.Checked && !_halfuVCheckBox.Checked)
                _ecgDisplayer.CalibrationPulse = 1.0f;
        }

        /// <summary>
        /// Mirror of the twice-pulse handler: checked gives 0.5, and clearing both gives 1.
        /// </summary>
        private void _halfuVCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (_halfuVCheckBox.Checked)
            {
                _twiceuVCheckBox.Checked = false;
                _ecgDisplayer.CalibrationPulse = 0.5f;
            }

            else
                if (!_twiceuVCheckBox.Checked && !_halfuVCheckBox.Checked)
                _ecgDisplayer.CalibrationPulse = 1.0f;
        }


        private void quickPrintButton_Click(object sender, EventArgs e)
        {


            // Prints straight away with the document's current settings. Any exception, including
            // one from a document StartSetup never created, is shown in a message box.
            try
            {
                _printDocument.Print();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Strings.APrintingErrorOccurred);
            }
        }
        private void _printPreviewAndOptionsButton_Click(object sender, EventArgs args)
        {
            // Errors from building or showing the dialog are reported the same way as quick print.
            try
            {
                OpenPrintPreviewAndOptionsDialog();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Strings.APrintingErrorOccurred);
            }
        }


        #endregion

        #region Hide Info
        /// <summary>
        /// True while the info strip row is collapsed; Clear resets it.
        /// </summary>
        bool _infoHidden = false;
        private void _hideInfoButton_Click(object sender, EventArgs e)
        {
            _infoHidden = !_infoHidden;
            if (_infoHidden)
            {
                _hideInfoButton.Image = Properties.Resources.TabClosed2424;
                _hideInfoToolTip.SetToolTip(_hideInfoButton, Strings.ShowInformation);

                // Row 3 holds the info strip. A fixed height of 0 hides it; AutoSize in the other
                // branch lets it take its natural height again.
                _tableLayoutPanel.RowStyles[3].SizeType = SizeType.Absolute;
                _tableLayoutPanel.RowStyles[3].Height = 0;
            }
            else
            {
                _hideInfoButton.Image = Properties.Resources.TabOpen2424;
                _hideInfoToolTip.SetToolTip(_hideInfoButton, Strings.HideInformation);

                _tableLayoutPanel.RowStyles[3].SizeType = SizeType.AutoSize;
                Refresh();
            }
            Refresh();
        }
        #endregion

        #region Persist Data Back ECG
        /// <summary>
        /// Writes notes through the wrapper only when they changed and sign-and-save is ticked. The
        /// return value tells the caller whether anything was saved.
        /// </summary>
        public bool SaveNotesBack()
        {
            if (_ecgInfoStrip.NotesChanged && _ecgInfoStrip.SignAndSaveChecked)
            {
                _waveformWrapper.SaveNotes(_ecgInfoStrip.GetNotesForSave());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the reviewer only when signing is allowed, but always reloads the strip's
        /// reviewer list from the wrapper.
        /// </summary>
        public void SaveReviewer(string firstName, string lastName)
        {
            if (CanSignAndSave)
            {
                _waveformWrapper.SaveReviewer(firstName, lastName);
            }
            _ecgInfoStrip.SetReviewers(_waveformWrapper.GeneralInfo.PhysiciansReadingStudy);
        }

        /// <summary>
        /// The wrapper's returned list replaces the changed list, so the note describes what it
        /// reports as saved. The description is appended to the notes followed by the current
        /// user's name; with no changes the note holds only " -" and the name.
        /// </summary>
        public string SaveMeasurements()
        {
            List<MeasurementData> changedMeasurements = _ecgInfoStrip.GetChangedMeasurements();
            changedMeasurements = _waveformWrapper.SaveMeasurements(changedMeasurements);
            string descriptionOfChanges = AddMeasurementChangesToNotes(changedMeasurements);
            _ecgInfoStrip.AddToNotes($" {descriptionOfChanges} -{CurrentUserFirstName} {CurrentUserLastName}");
            return descriptionOfChanges;
        }

        /// <summary>
        /// For example, QT changed from 400 to 410 plus a new PR of 160 gives "QT from 400 to
        /// 410,Added PR 160", joined with a comma and no space. An empty list gives an empty
        /// string.
        /// </summary>
        private string AddMeasurementChangesToNotes(List<MeasurementData> alteredMeasurements)
        {
            List<string> changes = new List<string>();
            foreach (var alteredMeasurement in alteredMeasurements)
            {
                if (alteredMeasurement.hasOldValue)
                    changes.Add($"{alteredMeasurement.Name} from {alteredMeasurement.OldValue} to {alteredMeasurement.Value}");
                else
                    changes.Add(  $"Added {alteredMeasurement.Name} {alteredMeasurement.Value}");
            }

            return String.Join(",", changes.ToArray());
        }

        //Used when the control is being repurposed.
        public void Clear()
        {
            // StartSetup rebuilds these lists and the layout map. The banner is emptied because
            // SetupInfoStrip appends to it.
            _times.Clear();
            _volts.Clear();
            _layouts.Clear();

            _ecgDisplayer.Clear();
            _ecgInfoStrip.Clear();
            _prominentInfoTextBox.Text = "";
            _infoHidden = false;
        }


        #endregion

        #region Printing

        /// <summary>
        /// Exact float comparisons: only 0.5 and 2 tick a box, and any other value clears both.
        /// Each change to Checked raises the check box handlers, which set the displayer pulse to
        /// match.
        /// </summary>
        public void SetCalbrationPulseCheckboxes(float calibrationPulse)
        {
            if (calibrationPulse == 0.5f)
            {
                _halfuVCheckBox.Checked = true;
                _twiceuVCheckBox.Checked = false;
            }
            else if (calibrationPulse == 2.0f)
            {
                _twiceuVCheckBox.Checked = true;
                _halfuVCheckBox.Checked = false;
            }
            else
            {
                _twiceuVCheckBox.Checked = false;
                _halfuVCheckBox.Checked = false;
            }
        }

        /// <summary>
        /// Only the displayer is returned, not the whole panel.
        /// </summary>
        public Control GetPrintControl()
        {
            return _ecgDisplayer;
        }

        /// <summary>
        /// Hides the tools row and the hide button, shows the branding row at 26 px, and whitens
        /// the study banner. Update forces the pending repaint before the graphic is drawn.
        /// RecoverFromPrintFormat undoes each of these steps and must follow.
        /// </summary>
        public void SetupFormatForPrint(ECGPrintState state)
        {
            //Hide the Buttons
            _buttonsPanel.Visible = false;

            //Format the Graph
            _ecgDisplayer.FormatForPrint(state);

            //Format the Info Strip
            _ecgInfoStrip.FormatForPrint(state);

            _hideInfoButton.Visible = false;
            _studyInfoLayoutPanel.BackColor = Color.White;
            _toolsPanel.Visible = false;
            _printBrandingTableLayoutPanel.Visible = true;

            _tableLayoutPanel.RowStyles[1].Height = 26;
            Update();
        }

        /// <summary>
        /// Reverses SetupFormatForPrint, collapsing the branding row back to height 0.
        /// </summary>
        public void RecoverFromPrintFormat()
        {
            //Restore the Graph
            _ecgDisplayer.RecoverFromPrintFormat();

            //Restore the Info Strip
            _ecgInfoStrip.RecoverFromPrintFormat();
            _studyInfoLayoutPanel.BackColor = SystemColors.ControlLight;

            _hideInfoButton.Visible = true;

            //Show the Buttons and hide the Print Branding
            _buttonsPanel.Visible = true;
            _tableLayoutPanel.RowStyles[1].Height = 0;
            _toolsPanel.Visible = true;
            _printBrandingTableLayoutPanel.Visible = false;

        }

        /// <summary>
        /// Reviewers are first set to include the current user so the printout shows who signed,
        /// then reset afterwards. 1056x816 is 11 by 8.5 inches at 96 pixels per inch. The caller
        /// owns the returned bitmap.
        /// </summary>
        public System.Drawing.Image CreateGraphic(ECGPrintState state)
        {
            //This is a hack to Force the most accurate view of who signed this line, we don't want changes from ex-users editing the document and say that instead of the current user to have change the document 
            _ecgInfoStrip.SetReviewers(_waveformWrapper.GeneralInfo.PhysiciansReadingStudy, CurrentUserFirstName, CurrentUserLastName);

            SetupFormatForPrint(state);
            System.Drawing.Image image = new System.Drawing.Bitmap(1056, 816); //Hard Set for 1056x816. Same size paper works for both Paper Sizes and Pixel Paper Size respectively. 

            if (RequestCreateGraphic != null)
                RequestCreateGraphic(image, new EventArgs());

            //This is a hack to force the display of who physician is behind this line. 
            _ecgInfoStrip.SetReviewers(_waveformWrapper.GeneralInfo.PhysiciansReadingStudy);

            RecoverFromPrintFormat();
            return image;
        }

        public void OpenPrintPreviewAndOptionsDialog()
        {
            // Returns silently before StartSetup has created the document.
            if (_printDocument == null)
                return;

            // The second argument is true when the state is plain Print. The PrintTypeChanged
            // sender is a bool: true selects Print and false selects PrintReport. Invalidating the
            // preview makes it render the pages again through ECGPrintPageEvent in the new state.
            ECGPrintDialog printPreviewAndOptionsDialog = new ECGPrintDialog(_printDocument, ((int)_printState < (int)ECGPrintState.PrintReport));
            printPreviewAndOptionsDialog.Document = _printDocument;
            printPreviewAndOptionsDialog.PrintTypeChanged += (s, e) =>
            {
                if ((bool)s)
                    _printState = ECGPrintState.Print;
                else
                    _printState = ECGPrintState.PrintReport;

                printPreviewAndOptionsDialog.PrintPreviewControl.InvalidatePreview();
            };
            printPreviewAndOptionsDialog.ShowDialog();
        }

        /// <summary>
        /// Builds a new graphic for each page and fits it inside a 20-unit margin on every side.
        /// HasMorePages is never set, so each job prints one page.
        /// </summary>
        private void ECGPrintPageEvent(object sender, PrintPageEventArgs e)
        {
            Image image;

            if ((int)_printState >= (int)ECGPrintState.PrintReport)
                image = CreateGraphic(ECGPrintState.PrintReport);
            else
                image = CreateGraphic(ECGPrintState.Print);

            float scalar = 1.0f;
            float margin = 20.0f;
            float workWidth = e.PageBounds.Width - (2 * margin);
            float workHeight = e.PageBounds.Height - (2 * margin);

            float width;
            float height;

            //Handle potential off orientation
            if (image.Width >= image.Height)
            {
                // A wide image fills the working width. For example, a page 1100 wide gives a
                // working width of 1060 and a scalar of 1060 / 1056, about 1.004.
                scalar = workWidth / image.Width;
                width = workWidth;
                height = (image.Height * scalar);
            }
            else //Rotated
            {
                // A tall image fills the working height instead, and its width follows from the
                // same scalar.
                scalar = workHeight / image.Height;
                width = (image.Width * scalar);
                height = workHeight;
            }

            //Scale the drawing to fit the page
            e.Graphics.DrawImage(image, margin, margin, width, height);
        }
        #endregion
    }
}
