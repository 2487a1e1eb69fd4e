/*
 * Extends the do-not-show-again message box with a third button that returns DialogResult.No and
 * with an image box. It exposes setters for that button's text and visibility and for the image's
 * picture, location, size mode and size. The form is made top-most after its layout is built.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace Meltavex.Libraries.WindowsControls
{
    public class DoNotShowAgainMessageBoxEx : DoNotShowAgainMessageBox
    {
        private System.ComponentModel.IContainer components = null;

        public DoNotShowAgainMessageBoxEx(): base()
        {
            InitializeComponent();
            this.TopMost = true;
        }

        public string Button3Text
        {
            set {noButton.Text = value;}
        }

        public bool DisplayButton3
        {
            set {noButton.Visible = value;}
        }

        public Button Button3
        {
            get { return this.noButton; }
        }

        public Image DisplayImage
        {
            set { pbIcon.Image = value; }
        }

        public Point ImageLocation
        {
            set { pbIcon.Location = value; }
        }

        public PictureBoxSizeMode ImageSizeMode
        {
            set { pbIcon.SizeMode = value; }
        }

        public Size ImageSize
        {
            set { pbIcon.Size = value; }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the new controls to the base class's buttonPanel and to the form, then reorders the
        /// children with SetChildIndex, which sets their docking and drawing order.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DoNotShowAgainMessageBoxEx));
            this.noButton = new System.Windows.Forms.Button();
            this.pbIcon = new System.Windows.Forms.PictureBox();
            this.buttonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.noButton);
            resources.ApplyResources(this.buttonPanel, "buttonPanel");
            this.buttonPanel.Controls.SetChildIndex(this.cancelButton, 0);
            this.buttonPanel.Controls.SetChildIndex(this.okButton, 0);
            this.buttonPanel.Controls.SetChildIndex(this.noButton, 0);
            this.buttonPanel.Controls.SetChildIndex(this.dontShowCheck, 0);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            // 
            // messageLabel
            // 
            resources.ApplyResources(this.messageLabel, "messageLabel");
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            // 
            // noButton
            // 
            resources.ApplyResources(this.noButton, "noButton");
            this.noButton.DialogResult = System.Windows.Forms.DialogResult.No;
            this.noButton.Name = "noButton";
            // 
            // pbIcon
            // 
            resources.ApplyResources(this.pbIcon, "pbIcon");
            this.pbIcon.Name = "pbIcon";
            this.pbIcon.TabStop = false;
            // 
            // DoNotShowAgainMessageBoxEx
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pbIcon);
            this.Name = "DoNotShowAgainMessageBoxEx";
            this.Controls.SetChildIndex(this.pbIcon, 0);
            this.Controls.SetChildIndex(this.messageLabel, 0);
            this.Controls.SetChildIndex(this.buttonPanel, 0);
            this.buttonPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
            this.ResumeLayout(false);

        }
        protected System.Windows.Forms.Button noButton;
        private System.Windows.Forms.PictureBox pbIcon;
    }
}
