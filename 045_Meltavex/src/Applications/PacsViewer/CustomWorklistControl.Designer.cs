namespace Meltavex.Applications.PacsViewer
{
    partial class CustomWorklistControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomWorklistControl));
            this._customWorklistLabel = new System.Windows.Forms.Label();
            this._customWorklistCombo = new Meltavex.Libraries.WindowsControls.ComboBoxEx();
            this._worklistPanel = new System.Windows.Forms.Panel();
            this._deleteLink = new System.Windows.Forms.LinkLabel();
            this._newLinkLabel = new System.Windows.Forms.LinkLabel();
            this._editLink = new System.Windows.Forms.LinkLabel();
            this._closeButton = new System.Windows.Forms.Button();
            this._filtersPanel = new FilterSetEditControl();
            this._worklistPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _customWorklistLabel
            // 
            resources.ApplyResources(this._customWorklistLabel, "_customWorklistLabel");
            this._customWorklistLabel.Name = "_customWorklistLabel";
            // 
            // _customWorklistCombo
            // 
            this._customWorklistCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._customWorklistCombo.FormattingEnabled = true;
            resources.ApplyResources(this._customWorklistCombo, "_customWorklistCombo");
            this._customWorklistCombo.Name = "_customWorklistCombo";
            this._customWorklistCombo.SelectedIndexChanged += new System.EventHandler(this.OnCustomWorklistSelectedIndexChanged);
            // 
            // _worklistPanel
            // 
            this._worklistPanel.Controls.Add(this._deleteLink);
            this._worklistPanel.Controls.Add(this._newLinkLabel);
            this._worklistPanel.Controls.Add(this._editLink);
            this._worklistPanel.Controls.Add(this._customWorklistLabel);
            this._worklistPanel.Controls.Add(this._customWorklistCombo);
            this._worklistPanel.Controls.Add(this._closeButton);
            resources.ApplyResources(this._worklistPanel, "_worklistPanel");
            this._worklistPanel.Name = "_worklistPanel";
            // 
            // _deleteLink
            // 
            resources.ApplyResources(this._deleteLink, "_deleteLink");
            this._deleteLink.Name = "_deleteLink";
            this._deleteLink.TabStop = true;
            this._deleteLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnDeleteLinkClicked);
            // 
            // _newLinkLabel
            // 
            resources.ApplyResources(this._newLinkLabel, "_newLinkLabel");
            this._newLinkLabel.Name = "_newLinkLabel";
            this._newLinkLabel.TabStop = true;
            this._newLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnNewLinkClicked);
            // 
            // _editLink
            // 
            resources.ApplyResources(this._editLink, "_editLink");
            this._editLink.Name = "_editLink";
            this._editLink.TabStop = true;
            this._editLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnEditLinkClicked);
            // 
            // _closeButton
            // 
            resources.ApplyResources(this._closeButton, "_closeButton");
            this._closeButton.Name = "_closeButton";
            this._closeButton.Click += new System.EventHandler(this.OnCloseButtonClicked);
            // 
            // _filtersPanel
            // 
            resources.ApplyResources(this._filtersPanel, "_filtersPanel");
            this._filtersPanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this._filtersPanel.Name = "_filtersPanel";
            this._filtersPanel.ResizeDesired += new System.EventHandler(this.OnFilterControlResizeDesired);
            this._filtersPanel.EditCompleted += new System.EventHandler(this.OnFiltersEditCompleted);
            // 
            // CustomWorklistControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._filtersPanel);
            this.Controls.Add(this._worklistPanel);
            this.Name = "CustomWorklistControl";
            this._worklistPanel.ResumeLayout(false);
            this._worklistPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private FilterSetEditControl _filtersPanel;
        private System.Windows.Forms.Label _customWorklistLabel;
        private Meltavex.Libraries.WindowsControls.ComboBoxEx _customWorklistCombo;
        private System.Windows.Forms.Panel _worklistPanel;
        private System.Windows.Forms.LinkLabel _editLink;
        private System.Windows.Forms.Button _closeButton;
        private System.Windows.Forms.LinkLabel _newLinkLabel;
        private System.Windows.Forms.LinkLabel _deleteLink;
    }
}
