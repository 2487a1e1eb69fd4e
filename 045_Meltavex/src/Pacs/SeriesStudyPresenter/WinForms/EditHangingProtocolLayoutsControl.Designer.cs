#pragma warning disable 1591

namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms {
    
    
    /// <summary>
    /// Partial class for EditHangingProtocolLayoutsControl
    /// </summary>
    public partial class EditHangingProtocolLayoutsControl {
        
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer _hpLayoutsPanel;
        private System.Windows.Forms.FlowLayoutPanel _singleStudyLayoutPanel;
        private System.Windows.Forms.Panel _singleStudyLayoutHeaderPanel;
        private System.Windows.Forms.Label _singleStudyLayoutsTitleLabel;
        private System.Windows.Forms.FlowLayoutPanel _multiStudyLayoutPanel;
        private System.Windows.Forms.Panel _compareHeaderPanel;
        private System.Windows.Forms.Label _multiStudyLayoutsTitleLabel;
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditHangingProtocolLayoutsControl));
            this._lnkDuplicatePresentationGroup = new System.Windows.Forms.LinkLabel();
            this._lnkRemovePresentationGroup = new System.Windows.Forms.LinkLabel();
            this._lnkCreatePresentationGroup = new System.Windows.Forms.LinkLabel();
            this._lnkEditPresentationGroup = new System.Windows.Forms.LinkLabel();
            this._hpLayoutsPanel = new System.Windows.Forms.SplitContainer();
            this._singleStudyLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._singleStudyLayoutHeaderPanel = new System.Windows.Forms.Panel();
            this._singleStudyLayoutsTitleLabel = new System.Windows.Forms.Label();
            this._multiStudyLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._compareHeaderPanel = new System.Windows.Forms.Panel();
            this._multiStudyLayoutsTitleLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._hpLayoutsPanel)).BeginInit();
            this._hpLayoutsPanel.Panel1.SuspendLayout();
            this._hpLayoutsPanel.Panel2.SuspendLayout();
            this._hpLayoutsPanel.SuspendLayout();
            this._singleStudyLayoutHeaderPanel.SuspendLayout();
            this._compareHeaderPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _lnkDuplicatePresentationGroup
            // 
            resources.ApplyResources(this._lnkDuplicatePresentationGroup, "_lnkDuplicatePresentationGroup");
            this._lnkDuplicatePresentationGroup.Name = "_lnkDuplicatePresentationGroup";
            this._lnkDuplicatePresentationGroup.TabStop = true;
            this._lnkDuplicatePresentationGroup.Click += new System.EventHandler(this.OnDuplicatePresentationGroupActivated);
            // 
            // _lnkRemovePresentationGroup
            // 
            resources.ApplyResources(this._lnkRemovePresentationGroup, "_lnkRemovePresentationGroup");
            this._lnkRemovePresentationGroup.Name = "_lnkRemovePresentationGroup";
            this._lnkRemovePresentationGroup.TabStop = true;
            this._lnkRemovePresentationGroup.Click += new System.EventHandler(this.OnRemovePresentationGroupActivated);
            // 
            // _lnkCreatePresentationGroup
            // 
            resources.ApplyResources(this._lnkCreatePresentationGroup, "_lnkCreatePresentationGroup");
            this._lnkCreatePresentationGroup.Name = "_lnkCreatePresentationGroup";
            this._lnkCreatePresentationGroup.TabStop = true;
            this._lnkCreatePresentationGroup.Click += new System.EventHandler(this.OnCreateNewPresentationGroupActivated);
            // 
            // _lnkEditPresentationGroup
            // 
            resources.ApplyResources(this._lnkEditPresentationGroup, "_lnkEditPresentationGroup");
            this._lnkEditPresentationGroup.Name = "_lnkEditPresentationGroup";
            this._lnkEditPresentationGroup.TabStop = true;
            this._lnkEditPresentationGroup.Click += new System.EventHandler(this.OnEditPresentationGroupActivated);
            // 
            // _hpLayoutsPanel
            // 
            resources.ApplyResources(this._hpLayoutsPanel, "_hpLayoutsPanel");
            this._hpLayoutsPanel.Name = "_hpLayoutsPanel";
            // 
            // _hpLayoutsPanel.Panel1
            // 
            this._hpLayoutsPanel.Panel1.Controls.Add(this._singleStudyLayoutPanel);
            this._hpLayoutsPanel.Panel1.Controls.Add(this._singleStudyLayoutHeaderPanel);
            // 
            // _hpLayoutsPanel.Panel2
            // 
            this._hpLayoutsPanel.Panel2.Controls.Add(this._multiStudyLayoutPanel);
            this._hpLayoutsPanel.Panel2.Controls.Add(this._compareHeaderPanel);
            // 
            // _singleStudyLayoutPanel
            // 
            this._singleStudyLayoutPanel.AllowDrop = true;
            resources.ApplyResources(this._singleStudyLayoutPanel, "_singleStudyLayoutPanel");
            this._singleStudyLayoutPanel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this._singleStudyLayoutPanel.Name = "_singleStudyLayoutPanel";
            // 
            // _singleStudyLayoutHeaderPanel
            // 
            this._singleStudyLayoutHeaderPanel.Controls.Add(this._singleStudyLayoutsTitleLabel);
            resources.ApplyResources(this._singleStudyLayoutHeaderPanel, "_singleStudyLayoutHeaderPanel");
            this._singleStudyLayoutHeaderPanel.Name = "_singleStudyLayoutHeaderPanel";
            // 
            // _singleStudyLayoutsTitleLabel
            // 
            resources.ApplyResources(this._singleStudyLayoutsTitleLabel, "_singleStudyLayoutsTitleLabel");
            this._singleStudyLayoutsTitleLabel.Name = "_singleStudyLayoutsTitleLabel";
            // 
            // _multiStudyLayoutPanel
            // 
            this._multiStudyLayoutPanel.AllowDrop = true;
            resources.ApplyResources(this._multiStudyLayoutPanel, "_multiStudyLayoutPanel");
            this._multiStudyLayoutPanel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this._multiStudyLayoutPanel.Name = "_multiStudyLayoutPanel";
            // 
            // _compareHeaderPanel
            // 
            this._compareHeaderPanel.Controls.Add(this._multiStudyLayoutsTitleLabel);
            resources.ApplyResources(this._compareHeaderPanel, "_compareHeaderPanel");
            this._compareHeaderPanel.Name = "_compareHeaderPanel";
            // 
            // _multiStudyLayoutsTitleLabel
            // 
            resources.ApplyResources(this._multiStudyLayoutsTitleLabel, "_multiStudyLayoutsTitleLabel");
            this._multiStudyLayoutsTitleLabel.Name = "_multiStudyLayoutsTitleLabel";
            // 
            // EditHangingProtocolLayoutsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._hpLayoutsPanel);
            this.Controls.Add(this._lnkEditPresentationGroup);
            this.Controls.Add(this._lnkDuplicatePresentationGroup);
            this.Controls.Add(this._lnkRemovePresentationGroup);
            this.Controls.Add(this._lnkCreatePresentationGroup);
            this.Name = "EditHangingProtocolLayoutsControl";
            this._hpLayoutsPanel.Panel1.ResumeLayout(false);
            this._hpLayoutsPanel.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._hpLayoutsPanel)).EndInit();
            this._hpLayoutsPanel.ResumeLayout(false);
            this._singleStudyLayoutHeaderPanel.ResumeLayout(false);
            this._singleStudyLayoutHeaderPanel.PerformLayout();
            this._compareHeaderPanel.ResumeLayout(false);
            this._compareHeaderPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}

#pragma warning restore 1591
