namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms
{
    public partial class PreviewDisplaySetPresentationGroupsControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._pnlCommands = new System.Windows.Forms.Panel();
            this._lnkEditPresentationGroup = new System.Windows.Forms.LinkLabel();
            this._lnkDuplicatePresentationGroup = new System.Windows.Forms.LinkLabel();
            this._lnkRemovePresentationGroup = new System.Windows.Forms.LinkLabel();
            this._lnkCreatePresentationGroup = new System.Windows.Forms.LinkLabel();
            this._lblDescription = new System.Windows.Forms.Label();
            this._pnlPresentationGroups = new System.Windows.Forms.FlowLayoutPanel();
            this._pnlCommands.SuspendLayout();
            this.SuspendLayout();
            // 
            // _pnlCommands
            // 
            this._pnlCommands.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._pnlCommands.Controls.Add(this._lnkEditPresentationGroup);
            this._pnlCommands.Controls.Add(this._lnkDuplicatePresentationGroup);
            this._pnlCommands.Controls.Add(this._lnkRemovePresentationGroup);
            this._pnlCommands.Controls.Add(this._lnkCreatePresentationGroup);
            this._pnlCommands.Controls.Add(this._lblDescription);
            this._pnlCommands.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnlCommands.Location = new System.Drawing.Point(0, 0);
            this._pnlCommands.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._pnlCommands.Name = "_pnlCommands";
            this._pnlCommands.Size = new System.Drawing.Size(812, 32);
            this._pnlCommands.TabIndex = 0;
            // 
            // _lnkEditPresentationGroup
            // 
            this._lnkEditPresentationGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._lnkEditPresentationGroup.AutoSize = true;
            this._lnkEditPresentationGroup.Location = new System.Drawing.Point(719, 5);
            this._lnkEditPresentationGroup.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lnkEditPresentationGroup.Name = "_lnkEditPresentationGroup";
            this._lnkEditPresentationGroup.Size = new System.Drawing.Size(74, 17);
            this._lnkEditPresentationGroup.TabIndex = 4;
            this._lnkEditPresentationGroup.TabStop = true;
            this._lnkEditPresentationGroup.Text = "Edit layout";
            this._lnkEditPresentationGroup.Click += new System.EventHandler(this.OnEditPresentationGroupActivated);
            // 
            // _lnkDuplicatePresentationGroup
            // 
            this._lnkDuplicatePresentationGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._lnkDuplicatePresentationGroup.AutoSize = true;
            this._lnkDuplicatePresentationGroup.Enabled = false;
            this._lnkDuplicatePresentationGroup.Location = new System.Drawing.Point(596, 5);
            this._lnkDuplicatePresentationGroup.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lnkDuplicatePresentationGroup.Name = "_lnkDuplicatePresentationGroup";
            this._lnkDuplicatePresentationGroup.Size = new System.Drawing.Size(109, 17);
            this._lnkDuplicatePresentationGroup.TabIndex = 3;
            this._lnkDuplicatePresentationGroup.TabStop = true;
            this._lnkDuplicatePresentationGroup.Text = "Duplicate layout";
            this._lnkDuplicatePresentationGroup.Click += new System.EventHandler(this.OnDuplicatePresentationGroupActivated);
            // 
            // _lnkRemovePresentationGroup
            // 
            this._lnkRemovePresentationGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._lnkRemovePresentationGroup.AutoSize = true;
            this._lnkRemovePresentationGroup.Enabled = false;
            this._lnkRemovePresentationGroup.Location = new System.Drawing.Point(480, 5);
            this._lnkRemovePresentationGroup.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lnkRemovePresentationGroup.Name = "_lnkRemovePresentationGroup";
            this._lnkRemovePresentationGroup.Size = new System.Drawing.Size(102, 17);
            this._lnkRemovePresentationGroup.TabIndex = 2;
            this._lnkRemovePresentationGroup.TabStop = true;
            this._lnkRemovePresentationGroup.Text = "Remove layout";
            this._lnkRemovePresentationGroup.Click += new System.EventHandler(this.OnRemovePresentationGroupActivated);
            // 
            // _lnkCreatePresentationGroup
            // 
            this._lnkCreatePresentationGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._lnkCreatePresentationGroup.AutoSize = true;
            this._lnkCreatePresentationGroup.Enabled = false;
            this._lnkCreatePresentationGroup.Location = new System.Drawing.Point(376, 5);
            this._lnkCreatePresentationGroup.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lnkCreatePresentationGroup.Name = "_lnkCreatePresentationGroup";
            this._lnkCreatePresentationGroup.Size = new System.Drawing.Size(92, 17);
            this._lnkCreatePresentationGroup.TabIndex = 1;
            this._lnkCreatePresentationGroup.TabStop = true;
            this._lnkCreatePresentationGroup.Text = "Create layout";
            this._lnkCreatePresentationGroup.Click += new System.EventHandler(this.OnCreateNewPresentationGroupActivated);
            // 
            // _lblDescription
            // 
            this._lblDescription.AutoSize = true;
            this._lblDescription.Location = new System.Drawing.Point(5, 5);
            this._lblDescription.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblDescription.Name = "_lblDescription";
            this._lblDescription.Size = new System.Drawing.Size(195, 17);
            this._lblDescription.TabIndex = 0;
            this._lblDescription.Text = "Presentation groups (layouts)";
            // 
            // _pnlPresentationGroups
            // 
            this._pnlPresentationGroups.AllowDrop = true;
            this._pnlPresentationGroups.AutoScroll = true;
            this._pnlPresentationGroups.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this._pnlPresentationGroups.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this._pnlPresentationGroups.Location = new System.Drawing.Point(0, 32);
            this._pnlPresentationGroups.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._pnlPresentationGroups.Name = "_pnlPresentationGroups";
            this._pnlPresentationGroups.Size = new System.Drawing.Size(812, 279);
            this._pnlPresentationGroups.TabIndex = 1;
            this._pnlPresentationGroups.WrapContents = false;
            // 
            // PreviewDisplaySetPresentationGroupsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._pnlPresentationGroups);
            this.Controls.Add(this._pnlCommands);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "PreviewDisplaySetPresentationGroupsControl";
            this.Size = new System.Drawing.Size(812, 311);
            this._pnlCommands.ResumeLayout(false);
            this._pnlCommands.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label _lblDescription;
        private System.Windows.Forms.Panel _pnlCommands;
        private System.Windows.Forms.FlowLayoutPanel _pnlPresentationGroups;
        private System.Windows.Forms.LinkLabel _lnkDuplicatePresentationGroup;
        private System.Windows.Forms.LinkLabel _lnkRemovePresentationGroup;
        private System.Windows.Forms.LinkLabel _lnkCreatePresentationGroup;
        private System.Windows.Forms.LinkLabel _lnkEditPresentationGroup;
    }
}
