/*
 * Asks the user how to handle an unrecognized teaching file and exposes the choice as
 * TeachingFileState. The load handler sets the localized texts, tags each radio button with a
 * TeachingFileStates value and then checks the first one. The shared CheckedChanged handler copies
 * the tag of whichever button becomes checked into the property. OK and Cancel close the dialog
 * through their DialogResult settings.
 */
using System;
using System.Windows.Forms;



namespace Meltavex.Applications.PacsViewer
{
    public class TeachingFileSyncDlg : Form
    {

        #region Properties & Members

        // State property
        //
        public TeachingFileStates TeachingFileState { get; private set; }

        #endregion


        #region Construction & Initialization

        // Constructor
        //
        public TeachingFileSyncDlg()
        {
            // Initialize the contained components
            //
            InitializeComponent();
        }
        #endregion

        #region Eventhandlers
        // on load
        //
        private void TeachingFileSyncDlg_Load(object sender, EventArgs e)
        {
            Text = Strings.TeachingFileSyncDlgUnknownTeachingFile;
            lblMessage.Text = Strings.TeachingFileSyncDlgNotRecognized;

            rbAddToServer.Text = Strings.TeachingFileSyncDlgCreateNew;
            // rbChanged casts this tag back to TeachingFileStates, so each tag must be set before
            // any button is checked.
            rbAddToServer.Tag = TeachingFileStates.CreateNew;

            rbAlreadyAnonymized.Text = Strings.TeachingFileSyncDlgAlreadyAnonymized;
            rbAlreadyAnonymized.Tag = TeachingFileStates.InsertUpdateMap;

            rbRemoveMark.Text = Strings.TeachingFileSyncDlgRemoveTeachingFileMark;
            rbRemoveMark.Tag = TeachingFileStates.RemoveFlagOnly;

            // Checking this raises rbChanged, so TeachingFileState starts as CreateNew even if the
            // user changes nothing.
            rbAddToServer.Checked = true;
        }

        // On ok
        //
        private void okButton_Click(object sender, EventArgs e)
        {
        }

        // radio button changed
        //
        private void rbChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            // CheckedChanged fires for the button losing its check as well as for the one gaining
            // it; only the checked one updates the state.
            if (rb.Checked)
            {
                TeachingFileState = (TeachingFileStates)rb.Tag;
            }

        }
        #endregion

        #region Windows Control Designer

        private System.ComponentModel.IContainer components;
        private Panel buttonPanel;
        private Button cancelButton;
        private Button okButton;
        private Label lblMessage;
        private RadioButton rbAddToServer;
        private RadioButton rbAlreadyAnonymized;
        private RadioButton rbRemoveMark;

        // Dispose
        //
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Designer initialization
        //
        private void InitializeComponent()
        {
            this.buttonPanel = new Panel();
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.lblMessage = new Label();
            this.rbAddToServer = new RadioButton();
            this.rbAlreadyAnonymized = new RadioButton();
            this.rbRemoveMark = new RadioButton();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Controls.Add(this.okButton);
            this.buttonPanel.Dock = DockStyle.Bottom;
            this.buttonPanel.Location = new System.Drawing.Point(0, 165);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(514, 36);
            this.buttonPanel.TabIndex = 1;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.ImeMode = ImeMode.NoControl;
            this.cancelButton.Location = new System.Drawing.Point(267, 3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(95, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.ImeMode = ImeMode.NoControl;
            this.okButton.Location = new System.Drawing.Point(152, 3);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(95, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(12, 9);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(490, 37);
            this.lblMessage.TabIndex = 2;
            this.lblMessage.Text = "message";
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // rbAddToServer
            // 
            this.rbAddToServer.AutoSize = true;
            this.rbAddToServer.Location = new System.Drawing.Point(15, 49);
            this.rbAddToServer.Name = "rbAddToServer";
            this.rbAddToServer.Size = new System.Drawing.Size(85, 17);
            this.rbAddToServer.TabIndex = 3;
            this.rbAddToServer.TabStop = true;
            this.rbAddToServer.Text = "radioButton1";
            this.rbAddToServer.UseVisualStyleBackColor = true;
            this.rbAddToServer.CheckedChanged += new EventHandler(this.rbChanged);
            // 
            // rbAlreadyAnonymized
            // 
            this.rbAlreadyAnonymized.AutoSize = true;
            this.rbAlreadyAnonymized.Location = new System.Drawing.Point(15, 87);
            this.rbAlreadyAnonymized.Name = "rbAlreadyAnonymized";
            this.rbAlreadyAnonymized.Size = new System.Drawing.Size(85, 17);
            this.rbAlreadyAnonymized.TabIndex = 4;
            this.rbAlreadyAnonymized.TabStop = true;
            this.rbAlreadyAnonymized.Text = "radioButton2";
            this.rbAlreadyAnonymized.UseVisualStyleBackColor = true;
            this.rbAlreadyAnonymized.CheckedChanged += new EventHandler(this.rbChanged);
            // 
            // rbRemoveMark
            // 
            this.rbRemoveMark.AutoSize = true;
            this.rbRemoveMark.Location = new System.Drawing.Point(15, 125);
            this.rbRemoveMark.Name = "rbRemoveMark";
            this.rbRemoveMark.Size = new System.Drawing.Size(85, 17);
            this.rbRemoveMark.TabIndex = 5;
            this.rbRemoveMark.TabStop = true;
            this.rbRemoveMark.Text = "radioButton3";
            this.rbRemoveMark.UseVisualStyleBackColor = true;
            this.rbRemoveMark.CheckedChanged += new EventHandler(this.rbChanged);
            // 
            // TeachingFileSyncDlg
            // 
            this.AcceptButton = this.cancelButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(514, 201);
            this.ControlBox = false;
            this.Controls.Add(this.rbRemoveMark);
            this.Controls.Add(this.rbAlreadyAnonymized);
            this.Controls.Add(this.rbAddToServer);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.buttonPanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "TeachingFileSyncDlg";
            this.Text = "TeachingFileSyncDlg";
            this.Load += new EventHandler(this.TeachingFileSyncDlg_Load);
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

    }
}
