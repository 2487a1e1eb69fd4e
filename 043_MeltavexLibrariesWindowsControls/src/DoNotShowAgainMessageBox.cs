/*
 * Modal message dialog with a label, two buttons and a "do not show again" checkbox. okButton
 * returns OK and cancelButton returns Cancel, and the caller reads DontShowAgain after ShowDialog
 * returns.
 */
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    public class DoNotShowAgainMessageBox : System.Windows.Forms.Form
    {
        protected System.Windows.Forms.CheckBox dontShowCheck;
        protected System.Windows.Forms.Panel buttonPanel;
        protected System.Windows.Forms.Button okButton;
        protected System.Windows.Forms.Label messageLabel;
        protected System.Windows.Forms.Button cancelButton;
        private System.ComponentModel.Container components = null;


        public DoNotShowAgainMessageBox()
        {
            InitializeComponent();

            // The window is made topmost, so it stays above windows that are not topmost.
            this.TopMost = true;
        }


        public string Message
        {
            get
            {
                return this.messageLabel.Text;
            }
            set
            {
                this.messageLabel.Text = value;
            }
        }


        /// <summary>
        /// Button1 is okButton and Button2 is cancelButton, so their dialog results stay OK and
        /// Cancel whatever text is set.
        /// </summary>
        public string Button1Text
        {
            set
            {
                this.okButton.Text = value;
            }
        }


        public string Button2Text
        {
            set
            {
                this.cancelButton.Text = value;
            }
        }


        public bool DontShowAgain
        {
            get
            {
                return this.dontShowCheck.Checked;
            }
        }


        public bool DisplayButton1
        {
            set
            {
                this.okButton.Visible = value;
            }
        }


        public bool DisplayButton2
        {
            set
            {
                this.cancelButton.Visible = value;
            }
        }


        /// <summary>
        /// Returns the button itself, so callers can change more than its text and visibility.
        /// </summary>
        public Button Button1
        {
            get
            {
                return this.okButton;
            }
        }


        public Button Button2
        {
            get
            {
                return this.cancelButton;
            }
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


        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DoNotShowAgainMessageBox));
            this.dontShowCheck = new System.Windows.Forms.CheckBox();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.messageLabel = new System.Windows.Forms.Label();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // dontShowCheck
            // 
            resources.ApplyResources(this.dontShowCheck, "dontShowCheck");
            this.dontShowCheck.Name = "dontShowCheck";
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Controls.Add(this.okButton);
            this.buttonPanel.Controls.Add(this.dontShowCheck);
            resources.ApplyResources(this.buttonPanel, "buttonPanel");
            this.buttonPanel.Name = "buttonPanel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            // 
            // messageLabel
            // 
            resources.ApplyResources(this.messageLabel, "messageLabel");
            this.messageLabel.Name = "messageLabel";
            // 
            // DoNotShowAgainMessageBox
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.buttonPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DoNotShowAgainMessageBox";
            this.ShowInTaskbar = false;
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
