/*
 * AddField stacks two captioned text boxes, one for the window and one for the level. OK checks
 * both fields before closing, while Cancel closes through its DialogResult. Window and Level
 * convert between int and text in the current culture in both directions, so text the setter wrote
 * parses back the same way.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// Asks for a window width and a level (window centre). The caller sets Window and Level, shows
    /// it modally and reads them back after a DialogResult of OK; OK is refused while a field is
    /// not a whole number or the window is below 1.
    /// </summary>
    public class SetWindowLevelDialog : Form
    {
        private readonly TextBox _windowTB;
        private readonly TextBox _levelTB;

        public SetWindowLevelDialog()
        {
            Text = Strings.SetWindowLevelDialog0001;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // With a manual start position, the caller must set Location before showing the
            // dialog.
            StartPosition = FormStartPosition.Manual;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(220, 100);

            int top = 10;
            _windowTB = AddField(Strings.SetWindowLevelDialog0002, ref top);
            _levelTB = AddField(Strings.SetWindowLevelDialog0003, ref top);

            // OK has no DialogResult of its own, so pressing it closes nothing until OnOkClick
            // sets one after checking.
            var okButton = new Button { Text = "OK", Left = 54, Top = top + 8 };
            okButton.Click += OnOkClick;
            var cancelButton = new Button { Text = "Cancel", Left = 135, Top = top + 8, DialogResult = DialogResult.Cancel };
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public int Window
        {
            // int.Parse throws FormatException on text that OK would reject, so read this property
            // only after a DialogResult of OK.
            get { return int.Parse(_windowTB.Text, CultureInfo.CurrentCulture); }
            set { _windowTB.Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        public int Level
        {
            get { return int.Parse(_levelTB.Text, CultureInfo.CurrentCulture); }
            set { _levelTB.Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        /// <summary>
        /// Each call places a label and a box at the current top and moves top down by 28. Starting
        /// from 10, the two fields leave top at 66, and the buttons go at 74.
        /// </summary>
        private TextBox AddField(string caption, ref int top)
        {
            Controls.Add(new Label { Text = caption, Left = 10, Top = top + 3, Width = 90 });
            var box = new TextBox { Left = 110, Top = top, Width = 100 };
            Controls.Add(box);
            top += 28;
            return box;
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            int window, level;
            // Both fields must parse as whole numbers, and the level may be negative. For example,
            // window 400 with level -600 passes, while window 0 fails.
            if (!int.TryParse(_windowTB.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out window)
                || !int.TryParse(_levelTB.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out level)
                || window < 1)
            {
                MessageBox.Show(this, "Enter whole numbers, a window of at least 1.", Text);
                return;
            }

            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK;
        }
    }
}
