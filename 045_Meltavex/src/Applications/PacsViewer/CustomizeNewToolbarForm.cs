using System;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Asks for the name of a new custom toolbar, or a new name for an existing one. The caller sets
    /// MenuName, shows the dialog modally and reads MenuName back after OK; OK is only enabled while
    /// the name is not blank.
    /// </summary>
    public class CustomizeNewToolbarForm : Form
    {
        private readonly TextBox _nameTextBox;
        private readonly Button _okButton;

        public CustomizeNewToolbarForm()
        {
            Text = "Toolbar";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(300, 90);

            var label = new Label { Text = "Toolbar name:", Left = 10, Top = 12, AutoSize = true };
            _nameTextBox = new TextBox { Left = 10, Top = 30, Width = 280, MaxLength = 64 };
            _nameTextBox.TextChanged += OnNameChanged;
            _okButton = new Button { Text = "OK", Left = 134, Top = 58, DialogResult = DialogResult.OK, Enabled = false };
            var cancelButton = new Button { Text = "Cancel", Left = 215, Top = 58, DialogResult = DialogResult.Cancel };

            Controls.AddRange(new Control[] { label, _nameTextBox, _okButton, cancelButton });
            AcceptButton = _okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// The toolbar name, without surrounding blanks.
        /// </summary>
        public string MenuName
        {
            get { return _nameTextBox.Text.Trim(); }
            set { _nameTextBox.Text = value ?? string.Empty; }
        }

        private void OnNameChanged(object sender, EventArgs e)
        {
            _okButton.Enabled = MenuName.Length > 0;
        }
    }
}
