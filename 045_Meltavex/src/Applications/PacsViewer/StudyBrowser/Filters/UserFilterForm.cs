/*
 * Builds a fixed-size dialog in code with a label, a text box and OK and Cancel buttons; the
 * caller shows it, checks the dialog result and then reads UserName.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Filters
{
    /// <summary>
    /// Asks for the user name that the study browser's "assigned to" filter matches.
    /// </summary>
    public class UserFilterForm : Form
    {
        /// <summary>
        /// This is the only control kept as a field, because UserName reads and writes it after the
        /// dialog is built.
        /// </summary>
        private readonly TextBox _userName = new TextBox();

        public UserFilterForm()
        {
            var label = new Label();
            var okButton = new Button();
            var cancelButton = new Button();

            this.SuspendLayout();
            this.Text = "Assigned To";
            this.ClientSize = new Size(300, 90);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;

            label.SetBounds(12, 15, 80, 20);
            label.Text = "User name:";
            _userName.SetBounds(96, 12, 192, 20);
            okButton.SetBounds(132, 54, 75, 24);
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            cancelButton.SetBounds(213, 54, 75, 24);
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            // Enter presses OK and Escape presses Cancel, so either key closes a ShowDialog call
            // with that button's result.
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;

            this.Controls.AddRange(new Control[] { label, _userName, okButton, cancelButton });
            this.ResumeLayout(false);
        }

        public string UserName
        {
            // Trimmed on read, so " abc " returns "abc" and an all-blank entry returns an empty
            // string; the setter stores the value untrimmed.
            get { return _userName.Text.Trim(); }
            set { _userName.Text = value; }
        }
    }
}
