namespace Meltavex.Pacs.MammographyStudyPresenter.WinForms
{
    partial class PresentationGroupEditControl
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._controlPanel = new System.Windows.Forms.Panel();
            this._cboNumberOfPresentationgGroups = new System.Windows.Forms.ComboBox();
            this._chkEnabled = new System.Windows.Forms.CheckBox();
            this._previewControl = new Meltavex.Pacs.MammographyStudyPresenter.WinForms.PresentationGroupPreviewControl();
            this._controlPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _controlPanel
            // 
            this._controlPanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this._controlPanel.Controls.Add(this._cboNumberOfPresentationgGroups);
            this._controlPanel.Controls.Add(this._chkEnabled);
            this._controlPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._controlPanel.Location = new System.Drawing.Point(0, 126);
            this._controlPanel.Name = "_controlPanel";
            this._controlPanel.Size = new System.Drawing.Size(150, 24);
            this._controlPanel.TabIndex = 0;
            // 
            // _cboNumber
            // 
            this._cboNumberOfPresentationgGroups.Enabled = false;
            this._cboNumberOfPresentationgGroups.FormattingEnabled = true;
            this._cboNumberOfPresentationgGroups.Location = new System.Drawing.Point(5, 0);
            this._cboNumberOfPresentationgGroups.Name = "_cboNumber";
            this._cboNumberOfPresentationgGroups.Size = new System.Drawing.Size(53, 21);
            this._cboNumberOfPresentationgGroups.TabIndex = 1;
            // 
            // _chkEnabled
            // 
            this._chkEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._chkEnabled.AutoSize = true;
            this._chkEnabled.Location = new System.Drawing.Point(82, 3);
            this._chkEnabled.Name = "_chkEnabled";
            this._chkEnabled.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this._chkEnabled.Size = new System.Drawing.Size(65, 17);
            this._chkEnabled.TabIndex = 0;
            this._chkEnabled.Text = "Enabled";
            this._chkEnabled.UseVisualStyleBackColor = true;
            // 
            // _previewControl
            // 
            this._previewControl.BackColor = System.Drawing.Color.Black;
            this._previewControl.BorderColor = System.Drawing.SystemColors.WindowFrame;
            this._previewControl.BorderWidth = 3;
            this._previewControl.DataContext = null;
            this._previewControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._previewControl.Location = new System.Drawing.Point(0, 0);
            this._previewControl.Name = "_previewControl";
            this._previewControl.Size = new System.Drawing.Size(150, 126);
            this._previewControl.TabIndex = 1;
            // 
            // PresentationGroupEditControl
            // 
            this.Controls.Add(this._previewControl);
            this.Controls.Add(this._controlPanel);
            this.Name = "PresentationGroupEditControl";
            this._controlPanel.ResumeLayout(false);
            this._controlPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel _controlPanel;
        private System.Windows.Forms.CheckBox _chkEnabled;
        private System.Windows.Forms.ComboBox _cboNumberOfPresentationgGroups;
        private PresentationGroupPreviewControl _previewControl;
    }
}
