/*
 * Builds seven captioned text boxes in a column, with OK and Cancel below them, and exposes each
 * box as a typed property. The integer properties format and parse with the current culture, so a
 * value set and read back on one machine round-trips. OK sets DialogResult only after its own
 * check passes. Cancel closes the dialog through its DialogResult or through Escape.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Dialog for one window/level adjustment: a modality, the reference window and level ranges
    /// it applies to, and the window and level used instead. The caller sets the properties, shows
    /// it modally and reads them back only after a DialogResult of OK; OK is refused while a number
    /// field does not parse or a minimum is above its maximum.
    /// </summary>
    public class EditWinLevelAdjustmentDialog : Form
    {
        private readonly TextBox _modalityTB;
        private readonly TextBox _windowMinTB;
        private readonly TextBox _windowMaxTB;
        private readonly TextBox _levelMinTB;
        private readonly TextBox _levelMaxTB;
        private readonly TextBox _adjustedWindowTB;
        private readonly TextBox _adjustedLevelTB;

        public EditWinLevelAdjustmentDialog()
        {
            Text = "Window/Level Adjustment";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(300, 250);

            // This is the running y position: each AddField places one row and moves it down 28.
            // After seven rows it is 206, so the buttons sit at 214.
            int top = 10;
            _modalityTB = AddField("Modality:", ref top);
            _windowMinTB = AddField("Reference window minimum:", ref top);
            _windowMaxTB = AddField("Reference window maximum:", ref top);
            _levelMinTB = AddField("Reference level minimum:", ref top);
            _levelMaxTB = AddField("Reference level maximum:", ref top);
            _adjustedWindowTB = AddField("Adjusted window:", ref top);
            _adjustedLevelTB = AddField("Adjusted level:", ref top);

            // OK has no DialogResult of its own and closes the dialog only through OnOkClick, so
            // invalid input leaves the dialog open.
            var okButton = new Button { Text = "OK", Left = 134, Top = top + 8 };
            okButton.Click += OnOkClick;
            var cancelButton = new Button { Text = "Cancel", Left = 215, Top = top + 8, DialogResult = DialogResult.Cancel };
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            // Enter is routed to OnOkClick as well, so it runs the same check.
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public string Modality
        {
            // The getter trims and upper-cases, so " ct " reads back as "CT" while the box keeps
            // what was typed.
            get { return _modalityTB.Text.Trim().ToUpper(); }
            set { _modalityTB.Text = value; }
        }

        public int WindowMinimum
        {
            // int.Parse throws on text that is not a whole number, so read these only after a
            // DialogResult of OK, when OnOkClick has checked every box.
            get { return int.Parse(_windowMinTB.Text, CultureInfo.CurrentCulture); }
            set { _windowMinTB.Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        public int WindowMaximum
        {
            get { return int.Parse(_windowMaxTB.Text, CultureInfo.CurrentCulture); }
            set { _windowMaxTB.Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        public int LevelMinimum
        {
            get { return int.Parse(_levelMinTB.Text, CultureInfo.CurrentCulture); }
            set { _levelMinTB.Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        public int LevelMaximum
        {
            get { return int.Parse(_levelMaxTB.Text, CultureInfo.CurrentCulture); }
            set { _levelMaxTB.Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        public int AdjustedWindow
        {
            get { return int.Parse(_adjustedWindowTB.Text, CultureInfo.CurrentCulture); }
            set { _adjustedWindowTB.Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        public int AdjustedLevel
        {
            get { return int.Parse(_adjustedLevelTB.Text, CultureInfo.CurrentCulture); }
            set { _adjustedLevelTB.Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        private TextBox AddField(string caption, ref int top)
        {
            Controls.Add(new Label { Text = caption, Left = 10, Top = top + 3, Width = 170 });
            var box = new TextBox { Left = 190, Top = top, Width = 100 };
            Controls.Add(box);
            top += 28;
            return box;
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            int windowMin, windowMax, levelMin, levelMax, value;
            // The checks short-circuit from left to right, and the trimmed Modality makes a blank
            // entry fail first. NumberStyles.Integer allows a sign and surrounding spaces but no
            // group separators, so "1,000" fails in an English culture. The adjusted values only
            // need to parse; they have no range check.
            bool valid = Modality.Length > 0
                && int.TryParse(_windowMinTB.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out windowMin)
                && int.TryParse(_windowMaxTB.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out windowMax)
                && int.TryParse(_levelMinTB.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out levelMin)
                && int.TryParse(_levelMaxTB.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out levelMax)
                && int.TryParse(_adjustedWindowTB.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value)
                && int.TryParse(_adjustedLevelTB.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value)
                && windowMin <= windowMax && levelMin <= levelMax;

            // For example, a window minimum of 400 with a maximum of 80 lands here; the message
            // shows and the typed text stays for correction.
            if (!valid)
            {
                MessageBox.Show(this, "Enter a modality and whole numbers, each minimum not above its maximum.", Text);
                return;
            }

            // Setting DialogResult on a form shown with ShowDialog closes it and returns OK to the
            // caller.
            DialogResult = DialogResult.OK;
        }
    }
}
