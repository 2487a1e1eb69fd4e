/*
 * Builds a fixed dialog from a message, an optional exception and a caption; the static Show
 * methods create it, run it modally and dispose it when it closes. The Details button toggles a
 * read-only text box holding the exception's full ToString output and resizes the form to make
 * room for it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Modal error message: the caller's text, the exception's message under it, and the full
    /// exception text behind a Details button. The exception may be null; then only the text shows.
    /// </summary>
    public class ErrorBox : System.Windows.Forms.Form
    {
        private System.Windows.Forms.PictureBox iconBox;
        private System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.Label errorLabel;
        private System.Windows.Forms.TextBox detailsText;
        private System.Windows.Forms.Panel buttonPanel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button detailsButton;
        private System.ComponentModel.Container components = null;


        public ErrorBox(string message, Exception error, string caption)
        {
            InitializeComponent();

            this.Text = caption;
            this.messageLabel.Text = message;
            // The labels are filled only from a non-null exception. Otherwise the error label and
            // the Details button are hidden, so the details box can never be opened.
            if (error != null)
            {
                this.errorLabel.Text = error.Message;
                this.detailsText.Text = error.ToString();
            }
            else
            {
                this.errorLabel.Visible = false;
                this.detailsButton.Visible = false;
            }
        }


        public static DialogResult Show(string message, Exception error, string caption)
        {
            return Show(null, message, error, caption);
        }


        public static DialogResult Show(IWin32Window owner, string message, Exception error, string caption)
        {
            using (ErrorBox box = new ErrorBox(message, error, caption))
            {
                if (owner == null)
                {
                    // CenterParent needs a parent, so an ownerless box is centred on the screen
                    // instead.
                    box.StartPosition = FormStartPosition.CenterScreen;
                }
                // The form is disposed as the using block ends, after ShowDialog has returned its
                // result.
                return box.ShowDialog(owner);
            }
        }


        /// <summary>
        /// The caller's text.
        /// </summary>
        public string Message
        {
            get
            {
                return this.messageLabel.Text;
            }
        }


        /// <summary>
        /// The exception's message, or an empty string when there was no exception.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return this.errorLabel.Text;
            }
        }


        private void detailsButton_Click(object sender, EventArgs e)
        {
            this.detailsText.Visible = !this.detailsText.Visible;
            // Grows or shrinks the form by the box's height, 160 pixels as designed, so the other
            // controls keep their room while the box is shown.
            this.Height += this.detailsText.Visible ? this.detailsText.Height : -this.detailsText.Height;
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// OK is both the accept and the cancel button, so Enter and Escape both close the box with
        /// DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.iconBox = new System.Windows.Forms.PictureBox();
            this.messageLabel = new System.Windows.Forms.Label();
            this.errorLabel = new System.Windows.Forms.Label();
            this.detailsText = new System.Windows.Forms.TextBox();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.okButton = new System.Windows.Forms.Button();
            this.detailsButton = new System.Windows.Forms.Button();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // iconBox
            // 
            this.iconBox.Image = SystemIcons.Error.ToBitmap();
            this.iconBox.Location = new Point(12, 12);
            this.iconBox.Name = "iconBox";
            this.iconBox.Size = new Size(32, 32);
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new Point(56, 12);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new Size(356, 40);
            // 
            // errorLabel
            // 
            this.errorLabel.Location = new Point(56, 56);
            this.errorLabel.Name = "errorLabel";
            this.errorLabel.Size = new Size(356, 48);
            // 
            // detailsText
            // 
            this.detailsText.Dock = DockStyle.Bottom;
            this.detailsText.Multiline = true;
            this.detailsText.Name = "detailsText";
            this.detailsText.ReadOnly = true;
            this.detailsText.ScrollBars = ScrollBars.Both;
            this.detailsText.Size = new Size(424, 160);
            this.detailsText.Visible = false;
            this.detailsText.WordWrap = false;
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.detailsButton);
            this.buttonPanel.Controls.Add(this.okButton);
            this.buttonPanel.Dock = DockStyle.Bottom;
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new Size(424, 40);
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(337, 8);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            // 
            // detailsButton
            // 
            this.detailsButton.Location = new Point(12, 8);
            this.detailsButton.Name = "detailsButton";
            this.detailsButton.Size = new Size(75, 23);
            this.detailsButton.Text = "Details";
            this.detailsButton.Click += new EventHandler(this.detailsButton_Click);
            // 
            // ErrorBox
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.okButton;
            this.ClientSize = new Size(424, 152);
            this.Controls.Add(this.iconBox);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.errorLabel);
            this.Controls.Add(this.buttonPanel);
            this.Controls.Add(this.detailsText);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ErrorBox";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
