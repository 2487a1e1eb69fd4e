/*
 * A flow-layout strip that shows an ECG study's patient details, reviewers, referring physician
 * and technicians, free-text notes and a measurement panel, with a revert button and a
 * sign-and-save check box. Callers push data in through the Set methods, usually after Clear, and
 * read results back through GetNotesForSave, GetChangedMeasurements and the state properties.
 * Notes loaded by SetNotes are kept in _originalNotes as the baseline for both saving and
 * reverting, while the revert button's Enabled flag doubles as the "notes were touched" marker.
 * The read-only and editable measurement controls share one model and swap visibility on their
 * edit events. FormatForPrint and RecoverFromPrintFormat switch fonts, colours and visibility
 * between print and screen layouts and are meant to be called as a pair.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Models.ECG;
using System.Linq;
using System.Drawing;
using Meltavex.PACS.Graphics.Drawing.Properties;

namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
    public partial class ECGInfoStrip : FlowLayoutPanel
    {
        /// <summary>
        /// Shared by both measurement controls; SetWaveformAnnotationInfo loads it and hands it to
        /// each.
        /// </summary>
        MeasurementControlModel _measurementModel;

        /// <summary>
        /// The 10pt fonts are used on screen and the 8pt ones for print, chosen through
        /// SetLabelFonts.
        /// </summary>
        private Font _textFont = new Font(FontFamily.GenericMonospace, 10, FontStyle.Regular);
        private Font _textFontSmall = new Font(FontFamily.GenericMonospace, 8, FontStyle.Regular);
        private Font _textFontBold = new Font(FontFamily.GenericMonospace, 10, FontStyle.Bold);
        private Font _textFontBoldSmall = new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold);

        /// <summary>
        /// Baseline lines from SetNotes, compared by GetNotesForSave and restored by the revert
        /// button. Only Clear empties it, so calling SetNotes twice without Clear accumulates both
        /// sets.
        /// </summary>
        private List<string> _originalNotes = new List<string>();

        public ECGInfoStrip()
        {
            // Must run first, because SetupTextBoxes and the event hookups below touch the
            // controls it creates.
            InitializeComponent();
            _measurementModel = new MeasurementControlModel();
            SetupTextBoxes();

            _measurementsControl.EditClicked += OnEditMeasurements;
            _editableMeasurementControl.DoneEditing += OnDoneEditingMeasurements;

        }

        /// <summary>
        /// Sets localized captions, each label suffixed with a colon, and the on-screen fonts.
        /// </summary>
        private void SetupTextBoxes()
        {
            _revertButton.Text = Strings.Revert;
            _saveCheckBox.Text = Strings.SignAndSave;

            SetLabelFonts(true);
            _notesTextBox.Font = _textFont;
            _measurementsControl.SetLabelFont(_textFont);
            _reviewersLabel.Font = _textFontBold;
            _reviewersTextBox.Font = _textFont;
            _refferringPhysicianLabel.Font = _textFontBold;
            _refferringPhysicianTextBox.Font = _textFont;
            _techniciansLabel.Font = _textFontBold;
            _techniciansTextBox.Font = _textFont;


            _reviewersLabel.Text = string.Format("{0}:", Strings.Reviewer);
            _refferringPhysicianLabel.Text = string.Format("{0}:", Strings.ReferringPhysician);
            _techniciansLabel.Text = string.Format("{0}:", Strings.Technician);
            _ageLabel.Text = string.Format("{0}:", Strings.Age);
            _DOBLabel.Text = string.Format("{0}:", Strings.DateOfBirth);
            _genderLabel.Text = string.Format("{0}:", Strings.Gender);
            _ethnicLabel.Text = string.Format("{0}:", Strings.Ethnic);
            _studyIDLabel.Text = string.Format("{0}:", Strings.StudyID);
        }

        private void SetLabelFonts(bool isRegular)
        {
            // true selects the 10pt screen fonts, false the 8pt print fonts; only the three people
            // headings get the bold face.
            Font boldFont = isRegular ? _textFontBold : _textFontBoldSmall;
            Font regularFont = isRegular ? _textFont : _textFontSmall;

            _ageLabel.Font = regularFont;
            _DOBLabel.Font = regularFont;
            _genderLabel.Font = regularFont;
            _ethnicLabel.Font = regularFont;
            _studyIDLabel.Font = regularFont;
            _age_ValueLabel.Font = regularFont;
            _DOB_ValueLabel.Font = regularFont;
            _gender_ValueLabel.Font = regularFont;
            _ethnic_ValueLabel.Font = regularFont;
            _studyID_ValueLabel.Font = regularFont;
            _patientInfoPanel.Font = regularFont;
            _reviewersTextBox.Font = regularFont;
            _refferringPhysicianTextBox.Font = regularFont;
            _techniciansTextBox.Font = regularFont;

            _reviewersLabel.Font = boldFont;
            _refferringPhysicianLabel.Font = boldFont;
            _techniciansLabel.Font = boldFont;
        }

        #region Notes

        public List<string> GetNotesForSave()
        {
            List<string> notes = new List<string>();
            // "\r" matches before "\r\n", so a CRLF pair yields an empty entry that
            // RemoveEmptyEntries discards; blank lines vanish too, e.g. "a\r\n\r\nb" gives
            // ["a","b"].
            notes.AddRange(_notesTextBox.Text.Split(new string[] { "\r", "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries));

            // The lists match only if they have the same count and equal lines in the same order;
            // e.g. originals ["x"] and text "x\r\ny" give ["x","y"], count 2 versus 1, so the new
            // list is returned.
            bool changed = false;
            if (notes.Count != _originalNotes.Count)
            {
                changed = true;
            }
            else
            {
                for (int i = 0; i < notes.Count; i++)
                {
                    if (!notes[i].Equals(_originalNotes[i]))
                    {
                        changed = true;
                    }
                }
            }

            // null means nothing to save; otherwise the caller gets the whole current list, not
            // just the differences.
            return changed ? notes : null;
        }

        /// <summary>
        /// Raw text, line breaks included, unlike the split list from GetNotesForSave.
        /// </summary>
        public string GetNotesForReport { get { return _notesTextBox.Text; } }
        #endregion

        public void SetNotes(List<string> notes)
        {
            // Appends to whatever the box already holds rather than replacing it.
            string newText = _notesTextBox.Text;

            foreach (string note in notes)
            {
                _originalNotes.Add(note);
                newText += String.Format("{0}\r\n", note);
            }

            _notesTextBox.Text = newText;
            // Assigning Text fires TextChanged, which enables the button, so it has to be disabled
            // after the assignment for freshly loaded notes to count as unchanged.
            _revertButton.Enabled = false;
        }

        public void SetReviewers(List<string> names)
        {
            // Null and empty names are dropped; the rest are shown one per line, or Strings.None
            // if none remain.
            var names_array = from s in names where !string.IsNullOrEmpty(s) select s;
            if (names_array.ToArray().Length > 0)
            {
                _reviewersTextBox.Text = string.Join("\r\n", names_array.ToArray());
            }
            else
            {
                _reviewersTextBox.Text = Strings.None;
            }
        }

        public void SetReferringPhysician(string referringPhysician)
        {
            if (!string.IsNullOrEmpty(referringPhysician))
            {
                _refferringPhysicianTextBox.Text = referringPhysician;
            }
            else
            {
                _refferringPhysicianTextBox.Text = Strings.NotAvailable;
            }
        }

        public void SetTechnicians(List<string> technicians)
        {
            var names_array = from s in technicians where !string.IsNullOrEmpty(s) select s;
            if (names_array.ToArray().Length > 0)
            {
                _techniciansTextBox.Text = string.Join("\r\n", names_array.ToArray());
            }
            else
            {
                _techniciansTextBox.Text = Strings.NotAvailable;
            }
        }

        public void SetReviewers(List<string> names, string CurrentFirstName, string CurrentLastName)
        {
            // The two parts are joined with a space and trimmed, so an empty first name and last
            // name "X" give "X", and two null parts give an empty string that is not added.
            string userName = string.Format("{0} {1}", CurrentFirstName, CurrentLastName).Trim();
            if (!names.Contains(userName) && !string.IsNullOrEmpty(userName))
            {
                // This adds to the caller's own list object.
                names.Add(userName);
            }
            SetReviewers(names);
        }

        public void SetPatientInfo(ECGGeneralInfo info, DateTime[] Dates)
        {
            _age_ValueLabel.Text = info.PatientAge;
            // Formatted with the current culture's short date pattern.
            _DOB_ValueLabel.Text = info.PatientDOB.ToShortDateString();
            _gender_ValueLabel.Text = info.PatientGender;
            _ethnic_ValueLabel.Text = info.PatientEthnicGroup;
            _studyID_ValueLabel.Text = info.StudyID;
        }

        public void SetWaveformAnnotationInfo(List<MeasurementData> mDatas)
        {
            _measurementModel.LoadAnnotationInfo(mDatas);
            _measurementsControl.SetupLabels(_measurementModel);
            _editableMeasurementControl.SetupLabels(_measurementModel);
        }

        internal MeasurementControlModel MeasurementModel
        {
            get { return _measurementModel; }
            // Assigning a new model does not push it to the two measurement controls; they keep
            // what SetWaveformAnnotationInfo last gave them.
            set { _measurementModel = value; }
        }

        public bool SignAndSaveChecked { get { return _saveCheckBox.Checked; } set { _saveCheckBox.Checked = value; } }
        public bool CanSignAndSave
        {
            get
            {
                return _saveCheckBox.Enabled;
            }
            // Checked follows Enabled, so disabling unchecks the box and enabling rechecks it; the
            // measurement Edit action is gated the same way.
            set
            {
                _saveCheckBox.Checked = value;
                _saveCheckBox.Enabled = value;
                _measurementsControl.EditEnabled = value;
            }
        }

        public bool EditingNotes
        {
            get
            {
                if (_notesTextBox.Focused || _editableMeasurementControl.Visible)
                {
                    return true;
                }
                return false;
            }
        }

        public bool AlterationDetected
        {
            get
            {
                // True if the notes were touched since loading or reverting, any measurement is
                // altered, or the edit panel is still open.
                return this._revertButton.Enabled || this.MeasurementIsChanged() || _editableMeasurementControl.Visible;
            }
        }

        public bool NotesChanged
        {
            get
            {
                // Set by any TextChanged, so retyping the original text by hand still reports a
                // change; GetNotesForSave does the real comparison.
                return _revertButton.Enabled;
            }
        }

        private void _revertButton_Click(object sender, EventArgs e)
        {
            // Joined without a trailing CRLF, unlike SetNotes, but GetNotesForSave drops empty
            // entries so the result still matches the baseline; the disable must follow the
            // assignment, which re-enables the button.
            _notesTextBox.Text = string.Join("\r\n", _originalNotes);
            _revertButton.Enabled = false;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The notes box width is clamped to the strip width, so it has to be recomputed when
            // the strip resizes.
            AutoSizeTextBox(_notesTextBox);
            this.Refresh();
        }

        private void _notesTextBox_TextChanged(object sender, EventArgs e)
        {
            // Programmatic changes count too, which is why Clear unhooks this handler.
            _revertButton.Enabled = true;
            AutoSizeTextBox(_notesTextBox);
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            if (sender is TextBox)
            {
                AutoSizeTextBox(sender as TextBox);
            }
        }

        /// <summary>
        /// Empty text falls back to MinimumSize. Otherwise the text is measured with unlimited
        /// width, so only explicit line breaks split it, and the width becomes measured width plus
        /// borders plus 3 pixels of padding, at least MinimumSize.Width.
        /// </summary>
        private void AutoSizeTextBox(TextBox textBox)
        {
            if (string.IsNullOrEmpty(textBox.Text))
            {
                textBox.Height = textBox.MinimumSize.Height;
                textBox.Width = textBox.MinimumSize.Width;
                return;
            }

            TextFormatFlags flags = TextFormatFlags.WordBreak;
            Size size = new Size(int.MaxValue, textBox.ClientSize.Height);
            int padding = 3;
            // Outer width minus client width; it is also added to the height below as the vertical
            // border allowance.
            int borders = textBox.Width - textBox.ClientSize.Width;

            size = TextRenderer.MeasureText(textBox.Text, textBox.Font, size, flags);

            int w = size.Width + borders + padding;

            w = textBox.MinimumSize.Width > w ? textBox.MinimumSize.Width : w;
            // E.g. measured 200 and borders 4 give 207; in a 500-wide strip the box gets width 207
            // without wrapping, while a result of 500 or more fills the strip and turns on
            // wrapping.
            if (w >= Width)
            {
                textBox.Width = Width;
                textBox.WordWrap = true;
            }
            else
            {
                textBox.WordWrap = false;
                textBox.Width = w;
            }

            int h = GetTextboxHeight(textBox, size);

            textBox.Height = h + textBox.Margin.Top + textBox.Margin.Bottom + borders;
        }

        private int GetTextboxHeight(TextBox textBox, Size textSize)
        {
            // Lines are split on CRLF only. An empty line counts as one row, and each other line
            // as ceil(its width / strip width) rows, so a 1200-pixel line in a 500-wide strip
            // takes 3 rows.
            string[] lines = textBox.Text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            int totalLines = 0;
            foreach (string s in lines)
            {
                if (s.Equals(""))
                {
                    totalLines++;
                    continue;
                }
                int strWidth = TextRenderer.MeasureText(s, textBox.Font).Width;
                totalLines += (int)Math.Ceiling((double)strWidth / (double)Width);
            }

            // The height of a fixed sample string serves as the single-line height.
            int lineHeight = TextRenderer.MeasureText("Tegxt", textBox.Font).Height;
            int total = totalLines * lineHeight;

            return total;
        }

        private void OnEditMeasurements(object sender, EventArgs e)
        {
            // Suspending layout lets the swap and text update reflow once instead of per change.
            SuspendLayout();
            _measurementsControl.Visible = false;
            _editableMeasurementControl.Visible = true;
            _editableMeasurementControl.UpdateText();
            ResumeLayout();

        }

        private void OnDoneEditingMeasurements(object sender, EventArgs e)
        {
            SuspendLayout();
            _editableMeasurementControl.Visible = false;
            _measurementsControl.Visible = true;
            _measurementsControl.UpdateText();
            ResumeLayout();
        }

        public void Clear()
        {
            SuspendLayout();
            _originalNotes.Clear();
            _age_ValueLabel.Text = string.Empty;
            _DOB_ValueLabel.Text = string.Empty;
            _gender_ValueLabel.Text = string.Empty;
            _ethnic_ValueLabel.Text = string.Empty;
            _studyID_ValueLabel.Text = string.Empty;

            // Unhooked so emptying the box does not enable the revert button; the button's current
            // state is left as is. The referring physician and technician boxes keep their text.
            _notesTextBox.TextChanged -= new EventHandler(_notesTextBox_TextChanged);
            _notesTextBox.Text = "";
            _notesTextBox.TextChanged += new EventHandler(_notesTextBox_TextChanged);
            _reviewersTextBox.Text = "";
            ResumeLayout(false);
        }

        public void AddToNotes(string note)
        {
            // Each note is put on a new line after a leading space. This fires TextChanged and is
            // not added to _originalNotes, so GetNotesForSave will report it as a change.
            _notesTextBox.Text += String.Format("\r\n {0}", note);
        }

        /// <summary>
        /// Hides the action buttons and edit panel, switches to the small fonts and a white
        /// background. Print hides the notes; PrintReport and Report show them; any other state
        /// leaves their visibility alone.
        /// </summary>
        public void FormatForPrint(ECGPrintState state)
        {
            _actionsTableLayoutPanel.Visible = false;
            _editableMeasurementControl.Visible = false;
            _measurementsControl.SetupForPrint(_textFontSmall);

            _reviewersTextBox.BackColor = Color.White;
            _refferringPhysicianTextBox.BackColor = Color.White;
            _techniciansTextBox.BackColor = Color.White;

            BackColor = Color.White;


            SetLabelFonts(false);
            switch (state)
            {
                case ECGPrintState.Print:
                    _notesTextBox.Visible = false;
                    break;
                case ECGPrintState.PrintReport:
                case ECGPrintState.Report:
                    _notesTextBox.Visible = true;
                    break;
            }

            _patientInfoPanel.Refresh();
            Refresh();
        }

        /// <summary>
        /// Restores the screen colours, fonts, actions and notes; the editable measurement panel
        /// hidden for print stays hidden.
        /// </summary>
        public void RecoverFromPrintFormat()
        {
            _reviewersTextBox.BackColor = SystemColors.Control;
            _refferringPhysicianTextBox.BackColor = SystemColors.Control;
            _techniciansTextBox.BackColor = SystemColors.Control;

            BackColor = SystemColors.Control;

            _measurementsControl.RecoverFromPrint(_textFont);
            _actionsTableLayoutPanel.Visible = true;
            _notesTextBox.Visible = true;
            SetLabelFonts(true);
            Refresh();
        }

        public List<MeasurementData> GetChangedMeasurements()
        {
            // An open edit panel first has its pending edits attached so they are included below.
            if (_editableMeasurementControl.Visible)
            {
                _editableMeasurementControl.AttachEdits();
            }

            List<MeasurementData> altered = new List<MeasurementData>();
            foreach (var e in _editableMeasurementControl.EditableMeasurements)
            {
                if (e.IsAltered)
                {
                    altered.Add(e.GetAlteredModel());
                }
            }
            // Empty, never null, when nothing was altered.
            return altered;
        }

        /// <summary>
        /// This does not call AttachEdits; AlterationDetected covers an open edit panel through its
        /// Visible check instead.
        /// </summary>
        public bool MeasurementIsChanged()
        {
            foreach (var e in _editableMeasurementControl.EditableMeasurements)
            {
                if (e.IsAltered)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
