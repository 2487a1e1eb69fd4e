/*
 * Shows read-only RTF content in a dialog with an accept button and an optional second button, and
 * records which button the user pressed. The content comes from a file path or from a byte array.
 * Every constructor runs InitializeComponent before touching the controls. The overloads that set
 * button text chain to the matching base constructor, so the content is loaded before any caption
 * changes. The click handlers set both HasAccepted and the form's DialogResult, which closes a
 * modally shown dialog.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.IO;
namespace Meltavex.Libraries.WindowsControls
{
    public class AcceptRejectForm : StayOnScreenDialog
    {
        private System.ComponentModel.IContainer components = null;
        private RichTextBox _richTextDisplayBox;
        private Button _button1;//Accept button

        private Button _button2;//Cancel button

        /// <summary>
        /// Stays false until the first button is clicked, and is set back to false when the second
        /// button is clicked.
        /// </summary>
        private bool _hasAccepted;

        public bool HasAccepted
        {
            get { return _hasAccepted; }
           
        }
        #region Cstor

        public AcceptRejectForm(string title, string fileToLoad)
        {
            InitializeComponent();

            if (title != null)
                this.Text = title;

            if (fileToLoad != null)
                _richTextDisplayBox.Rtf = File.ReadAllText(fileToLoad);
        }

        /// <summary>
        /// In this single-button variant the second button is hidden, so the first button is the
        /// only on-screen choice. A null caption keeps the text from the resources.
        /// </summary>
        public AcceptRejectForm(string title, string fileToLoad, string button1Text)
            : this(title, fileToLoad)
        {
            if (button1Text != null)
                _button1.Text = button1Text;

            _button2.Visible = false;
        }

        public AcceptRejectForm(string title, string fileToLoad, string button1Text, string button2Text)
            : this(title, fileToLoad)
        {
            if (button1Text != null)
                _button1.Text = button1Text;

            if (button2Text != null)
                _button2.Text = button2Text;
        }
       
        public AcceptRejectForm(string title, byte[] fileToLoad)
        {
            InitializeComponent();

            if (title != null)
                this.Text = title;

            if (fileToLoad != null)
            {
                System.Text.ASCIIEncoding ascii = new ASCIIEncoding();
                // ASCIIEncoding turns each byte above 127 into '?', so the bytes must hold plain
                // 7-bit RTF.
                _richTextDisplayBox.Rtf = ascii.GetString(fileToLoad);
            }
        }

        public AcceptRejectForm(string title, byte[] fileToLoad, string button1Text)
            : this(title, fileToLoad)
        {
            if (button1Text != null)
                _button1.Text = button1Text;

            _button2.Visible = false;
        }

        public AcceptRejectForm(string title, byte[] fileToLoad, string button1Text, string button2Text)
            : this(title, fileToLoad)
        {
            if (button1Text != null)
                _button1.Text = button1Text;

            if (button2Text != null)
                _button2.Text = button2Text;
        }
        #endregion

        private void _button1_Click(object sender, EventArgs e)
        {
            _hasAccepted = true;
            // ShowDialog returns DialogResult.Yes, not OK, when the user accepts.
            this.DialogResult = DialogResult.Yes;
        }

        private void _button2_Click(object sender, EventArgs e)
        {
            _hasAccepted = false;
            this.DialogResult = DialogResult.No;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AcceptRejectForm));
            this._richTextDisplayBox = new System.Windows.Forms.RichTextBox();
            this._button1 = new System.Windows.Forms.Button();
            this._button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _richTextDisplayBox
            // 
            resources.ApplyResources(this._richTextDisplayBox, "_richTextDisplayBox");
            this._richTextDisplayBox.Name = "_richTextDisplayBox";
            this._richTextDisplayBox.ReadOnly = true;


            // 
            // _button1
            // 
            resources.ApplyResources(this._button1, "_button1");
            this._button1.Name = "_button1";
            this._button1.UseVisualStyleBackColor = true;
            this._button1.Click += new System.EventHandler(this._button1_Click);
            // 
            // _button2
            // 
            this._button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._button2, "_button2");
            this._button2.Name = "_button2";
            this._button2.UseVisualStyleBackColor = true;
            this._button2.Click += new System.EventHandler(this._button2_Click);

            this.AcceptButton = this._button1;
            this.CancelButton = this._button2;

            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this._button2);
            this.Controls.Add(this._button1);
            this.Controls.Add(this._richTextDisplayBox);
            this.Name = "AcceptRejectForm";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }


    
    }
}
