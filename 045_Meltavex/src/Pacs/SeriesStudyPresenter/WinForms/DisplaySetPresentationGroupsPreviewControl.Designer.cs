namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms
{
    partial class DisplaySetPresentationGroupsPreviewControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplaySetPresentationGroupsPreviewControl));
            _commandsPanel = new System.Windows.Forms.Panel();
            _lnkEditPresentationGroup = new System.Windows.Forms.LinkLabel();
            _lnkRemovePresentationGroup = new System.Windows.Forms.LinkLabel();
            _lnkDuplicatePresentationGroup = new System.Windows.Forms.LinkLabel();
            _lnkCreatePresentationGroup = new System.Windows.Forms.LinkLabel();
            _hangingProtocolDescriptionTextBox = new System.Windows.Forms.TextBox();
            _presentationGroupsPanel = new System.Windows.Forms.FlowLayoutPanel();
            _commandsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _commandsPanel
            // 
            _commandsPanel.Controls.Add(_lnkEditPresentationGroup);
            _commandsPanel.Controls.Add(_lnkRemovePresentationGroup);
            _commandsPanel.Controls.Add(_lnkDuplicatePresentationGroup);
            _commandsPanel.Controls.Add(_lnkCreatePresentationGroup);
            _commandsPanel.Controls.Add(_hangingProtocolDescriptionTextBox);
            resources.ApplyResources(_commandsPanel, "_commandsPanel");
            _commandsPanel.Name = "_commandsPanel";
            // 
            // _lnkEditPresentationGroup
            // 
            resources.ApplyResources(_lnkEditPresentationGroup, "_lnkEditPresentationGroup");
            _lnkEditPresentationGroup.Name = "_lnkEditPresentationGroup";
            _lnkEditPresentationGroup.TabStop = true;
            _lnkEditPresentationGroup.Click += OnEditPresentationGroupActivated;
            // 
            // _lnkRemovePresentationGroup
            // 
            resources.ApplyResources(_lnkRemovePresentationGroup, "_lnkRemovePresentationGroup");
            _lnkRemovePresentationGroup.Name = "_lnkRemovePresentationGroup";
            _lnkRemovePresentationGroup.TabStop = true;
            _lnkRemovePresentationGroup.Click += OnRemovePresentationGroupActivated;
            // 
            // _lnkDuplicatePresentationGroup
            // 
            resources.ApplyResources(_lnkDuplicatePresentationGroup, "_lnkDuplicatePresentationGroup");
            _lnkDuplicatePresentationGroup.Name = "_lnkDuplicatePresentationGroup";
            _lnkDuplicatePresentationGroup.TabStop = true;
            _lnkDuplicatePresentationGroup.Click += OnDuplicatePresentationGroupActivated;
            // 
            // _lnkCreatePresentationGroup
            // 
            resources.ApplyResources(_lnkCreatePresentationGroup, "_lnkCreatePresentationGroup");
            _lnkCreatePresentationGroup.Name = "_lnkCreatePresentationGroup";
            _lnkCreatePresentationGroup.TabStop = true;
            _lnkCreatePresentationGroup.Click += OnCreatePresentationGroupActivated;
            // 
            // _hangingProtocolDescriptionTextBox
            // 
            resources.ApplyResources(_hangingProtocolDescriptionTextBox, "_hangingProtocolDescriptionTextBox");
            _hangingProtocolDescriptionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            _hangingProtocolDescriptionTextBox.Name = "_hangingProtocolDescriptionTextBox";
            _hangingProtocolDescriptionTextBox.ReadOnly = true;
            _hangingProtocolDescriptionTextBox.TabStop = false;
            // 
            // _presentationGroupsPanel
            // 
            _presentationGroupsPanel.AllowDrop = true;
            resources.ApplyResources(_presentationGroupsPanel, "_presentationGroupsPanel");
            _presentationGroupsPanel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            _presentationGroupsPanel.Name = "_presentationGroupsPanel";
			// 
			// DisplaySetPresentationGroupsPreviewControl
			// 
			this.Controls.Add(_presentationGroupsPanel);
			this.Controls.Add(_commandsPanel);
			this.Name = "DisplaySetPresentationGroupsPreviewControl";
			resources.ApplyResources(this, "$this");
			_commandsPanel.ResumeLayout(false);
			_commandsPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

        #endregion

        private System.Windows.Forms.Panel _commandsPanel;
        private System.Windows.Forms.TextBox _hangingProtocolDescriptionTextBox;
        private System.Windows.Forms.FlowLayoutPanel _presentationGroupsPanel;
        private System.Windows.Forms.LinkLabel _lnkCreatePresentationGroup;
        private System.Windows.Forms.LinkLabel _lnkRemovePresentationGroup;
        private System.Windows.Forms.LinkLabel _lnkDuplicatePresentationGroup;
        private System.Windows.Forms.LinkLabel _lnkEditPresentationGroup;
    }
}
