namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
    partial class ECGPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(ECGPanel));
            this._tableLayoutPanel = new global::System.Windows.Forms.TableLayoutPanel();
            this._toolsPanel = new global::System.Windows.Forms.Panel();
            this._bannerPictureBox = new global::System.Windows.Forms.PictureBox();
            this._buttonsPanel = new global::System.Windows.Forms.Panel();
            this._printPreviewAndOptionsButton = new global::System.Windows.Forms.Button();
            this._rhythmBeatButton = new global::System.Windows.Forms.Button();
            this._superimpositionButton = new global::System.Windows.Forms.Button();
            this._uVMeasureToolButton = new global::System.Windows.Forms.Button();
            this._mSMeasureToolButton = new global::System.Windows.Forms.Button();
            this._replayButton = new global::System.Windows.Forms.Button();
            this._quickPrintButton = new global::System.Windows.Forms.Button();
            this._layoutLabel = new global::System.Windows.Forms.Label();
            this._secondsLabel = new global::System.Windows.Forms.Label();
            this._voltsLabel = new global::System.Windows.Forms.Label();
            this._layoutComboBox = new global::System.Windows.Forms.ComboBox();
            this._secondsComboBox = new global::System.Windows.Forms.ComboBox();
            this._voltsComboBox = new global::System.Windows.Forms.ComboBox();
            this._calibrationPulseGroupBox = new global::System.Windows.Forms.GroupBox();
            this._halfuVCheckBox = new global::System.Windows.Forms.CheckBox();
            this._twiceuVCheckBox = new global::System.Windows.Forms.CheckBox();
            this._printBrandingTableLayoutPanel = new global::System.Windows.Forms.TableLayoutPanel();
            this._brandingPictureBox = new global::System.Windows.Forms.PictureBox();
            this._printBannerStripPanel = new global::System.Windows.Forms.Panel();
            this._studyInfoLayoutPanel = new global::System.Windows.Forms.TableLayoutPanel();
            this._prominentInfoTextBox = new global::System.Windows.Forms.Label();
            this._hideInfoButton = new global::System.Windows.Forms.Button();
            this._ecgDisplayer = new global::Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer.ECGDisplayer();
            this._ecgInfoStrip = new global::Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer.ECGInfoStrip();
            this._quickPrintToolTip = new global::System.Windows.Forms.ToolTip(this.components);
            this._printPreviewAndOptionsToolTip = new global::System.Windows.Forms.ToolTip(this.components);
            this._hideInfoToolTip = new global::System.Windows.Forms.ToolTip(this.components);
            this._tableLayoutPanel.SuspendLayout();
            this._toolsPanel.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this._bannerPictureBox)).BeginInit();
            this._buttonsPanel.SuspendLayout();
            this._calibrationPulseGroupBox.SuspendLayout();
            this._printBrandingTableLayoutPanel.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this._brandingPictureBox)).BeginInit();
            this._studyInfoLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tableLayoutPanel
            // 
            resources.ApplyResources(this._tableLayoutPanel, "_tableLayoutPanel");
            this._tableLayoutPanel.BackColor = global::System.Drawing.SystemColors.ButtonFace;
            this._tableLayoutPanel.Controls.Add(this._toolsPanel, 0, 0);
            this._tableLayoutPanel.Controls.Add(this._printBrandingTableLayoutPanel, 0, 1);
            this._tableLayoutPanel.Controls.Add(this._studyInfoLayoutPanel, 0, 2);
            this._tableLayoutPanel.Controls.Add(this._ecgDisplayer, 0, 4);
            this._tableLayoutPanel.Controls.Add(this._ecgInfoStrip, 0, 3);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            // 
            // _toolsPanel
            // 
            this._toolsPanel.Controls.Add(this._bannerPictureBox);
            this._toolsPanel.Controls.Add(this._buttonsPanel);
            resources.ApplyResources(this._toolsPanel, "_toolsPanel");
            this._toolsPanel.Name = "_toolsPanel";
            // 
            // _bannerPictureBox
            // 
            resources.ApplyResources(this._bannerPictureBox, "_bannerPictureBox");
            this._bannerPictureBox.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.CardioECG;
            this._bannerPictureBox.Name = "_bannerPictureBox";
            this._bannerPictureBox.TabStop = false;
            // 
            // _buttonsPanel
            // 
            resources.ApplyResources(this._buttonsPanel, "_buttonsPanel");
            this._buttonsPanel.Controls.Add(this._printPreviewAndOptionsButton);
            this._buttonsPanel.Controls.Add(this._rhythmBeatButton);
            this._buttonsPanel.Controls.Add(this._superimpositionButton);
            this._buttonsPanel.Controls.Add(this._uVMeasureToolButton);
            this._buttonsPanel.Controls.Add(this._mSMeasureToolButton);
            this._buttonsPanel.Controls.Add(this._replayButton);
            this._buttonsPanel.Controls.Add(this._quickPrintButton);
            this._buttonsPanel.Controls.Add(this._layoutLabel);
            this._buttonsPanel.Controls.Add(this._secondsLabel);
            this._buttonsPanel.Controls.Add(this._voltsLabel);
            this._buttonsPanel.Controls.Add(this._layoutComboBox);
            this._buttonsPanel.Controls.Add(this._secondsComboBox);
            this._buttonsPanel.Controls.Add(this._voltsComboBox);
            this._buttonsPanel.Controls.Add(this._calibrationPulseGroupBox);
            this._buttonsPanel.Name = "_buttonsPanel";
            // 
            // _printPreviewAndOptionsButton
            // 
            resources.ApplyResources(this._printPreviewAndOptionsButton, "_printPreviewAndOptionsButton");
            this._printPreviewAndOptionsButton.Name = "_printPreviewAndOptionsButton";
            this._printPreviewAndOptionsToolTip.SetToolTip(this._printPreviewAndOptionsButton, resources.GetString("_printPreviewAndOptionsButton.ToolTip"));
            this._quickPrintToolTip.SetToolTip(this._printPreviewAndOptionsButton, resources.GetString("_printPreviewAndOptionsButton.ToolTip1"));
            this._printPreviewAndOptionsButton.UseVisualStyleBackColor = true;
            this._printPreviewAndOptionsButton.Click += new global::System.EventHandler(this._printPreviewAndOptionsButton_Click);
            // 
            // _rhythmBeatButton
            // 
            resources.ApplyResources(this._rhythmBeatButton, "_rhythmBeatButton");
            this._rhythmBeatButton.Name = "_rhythmBeatButton";
            this._rhythmBeatButton.UseVisualStyleBackColor = true;
            this._rhythmBeatButton.Click += new global::System.EventHandler(this._rhythmBeatButton_Click);
            // 
            // _superimpositionButton
            // 
            resources.ApplyResources(this._superimpositionButton, "_superimpositionButton");
            this._superimpositionButton.Name = "_superimpositionButton";
            this._superimpositionButton.UseVisualStyleBackColor = true;
            this._superimpositionButton.Click += new global::System.EventHandler(this._superimpositionButton_Click);
            // 
            // _uVMeasureToolButton
            // 
            resources.ApplyResources(this._uVMeasureToolButton, "_uVMeasureToolButton");
            this._uVMeasureToolButton.Name = "_uVMeasureToolButton";
            this._uVMeasureToolButton.UseVisualStyleBackColor = true;
            this._uVMeasureToolButton.Click += new global::System.EventHandler(this._uVMeasureToolButton_Click);
            // 
            // _mSMeasureToolButton
            // 
            resources.ApplyResources(this._mSMeasureToolButton, "_mSMeasureToolButton");
            this._mSMeasureToolButton.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.CaliperIcon_ms2424;
            this._mSMeasureToolButton.Name = "_mSMeasureToolButton";
            this._mSMeasureToolButton.UseVisualStyleBackColor = true;
            this._mSMeasureToolButton.Click += new global::System.EventHandler(this._mSMeasureToolButton_Click);
            // 
            // _replayButton
            // 
            resources.ApplyResources(this._replayButton, "_replayButton");
            this._replayButton.Name = "_replayButton";
            this._replayButton.UseVisualStyleBackColor = true;
            this._replayButton.Click += new global::System.EventHandler(this._replayButton_Click);
            // 
            // _quickPrintButton
            // 
            resources.ApplyResources(this._quickPrintButton, "_quickPrintButton");
            this._quickPrintButton.Name = "_quickPrintButton";
            this._quickPrintButton.UseVisualStyleBackColor = true;
            this._quickPrintButton.Click += new global::System.EventHandler(this.quickPrintButton_Click);
            // 
            // _layoutLabel
            // 
            resources.ApplyResources(this._layoutLabel, "_layoutLabel");
            this._layoutLabel.Name = "_layoutLabel";
            // 
            // _secondsLabel
            // 
            resources.ApplyResources(this._secondsLabel, "_secondsLabel");
            this._secondsLabel.Name = "_secondsLabel";
            // 
            // _voltsLabel
            // 
            resources.ApplyResources(this._voltsLabel, "_voltsLabel");
            this._voltsLabel.Name = "_voltsLabel";
            // 
            // _layoutComboBox
            // 
            resources.ApplyResources(this._layoutComboBox, "_layoutComboBox");
            this._layoutComboBox.FormattingEnabled = true;
            this._layoutComboBox.Name = "_layoutComboBox";
            this._layoutComboBox.SelectedIndexChanged += new global::System.EventHandler(this._layoutComboBox_SelectedIndexChanged);
            // 
            // _secondsComboBox
            // 
            resources.ApplyResources(this._secondsComboBox, "_secondsComboBox");
            this._secondsComboBox.FormattingEnabled = true;
            this._secondsComboBox.Name = "_secondsComboBox";
            this._secondsComboBox.SelectedIndexChanged += new global::System.EventHandler(this._secondsComboBox_SelectedIndexChanged);
            // 
            // _voltsComboBox
            // 
            resources.ApplyResources(this._voltsComboBox, "_voltsComboBox");
            this._voltsComboBox.FormattingEnabled = true;
            this._voltsComboBox.Name = "_voltsComboBox";
            this._voltsComboBox.SelectedIndexChanged += new global::System.EventHandler(this._voltsComboBox_SelectedIndexChanged);
            // 
            // _calibrationPulseGroupBox
            // 
            this._calibrationPulseGroupBox.Controls.Add(this._halfuVCheckBox);
            this._calibrationPulseGroupBox.Controls.Add(this._twiceuVCheckBox);
            resources.ApplyResources(this._calibrationPulseGroupBox, "_calibrationPulseGroupBox");
            this._calibrationPulseGroupBox.Name = "_calibrationPulseGroupBox";
            this._calibrationPulseGroupBox.TabStop = false;
            // 
            // _halfuVCheckBox
            // 
            resources.ApplyResources(this._halfuVCheckBox, "_halfuVCheckBox");
            this._halfuVCheckBox.Name = "_halfuVCheckBox";
            this._halfuVCheckBox.UseVisualStyleBackColor = true;
            this._halfuVCheckBox.CheckedChanged += new global::System.EventHandler(this._halfuVCheckBox_CheckedChanged);
            // 
            // _twiceuVCheckBox
            // 
            resources.ApplyResources(this._twiceuVCheckBox, "_twiceuVCheckBox");
            this._twiceuVCheckBox.Name = "_twiceuVCheckBox";
            this._twiceuVCheckBox.UseVisualStyleBackColor = true;
            this._twiceuVCheckBox.CheckedChanged += new global::System.EventHandler(this._twiceuVCheckBox_CheckedChanged);
            // 
            // _printBrandingTableLayoutPanel
            // 
            this._printBrandingTableLayoutPanel.BackColor = global::System.Drawing.Color.White;
            resources.ApplyResources(this._printBrandingTableLayoutPanel, "_printBrandingTableLayoutPanel");
            this._printBrandingTableLayoutPanel.Controls.Add(this._brandingPictureBox, 1, 0);
            this._printBrandingTableLayoutPanel.Controls.Add(this._printBannerStripPanel, 0, 0);
            this._printBrandingTableLayoutPanel.Name = "_printBrandingTableLayoutPanel";
            // 
            // _brandingPictureBox
            // 
            this._brandingPictureBox.BackColor = global::System.Drawing.Color.White;
            resources.ApplyResources(this._brandingPictureBox, "_brandingPictureBox");
            this._brandingPictureBox.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.CardioECG;
            this._brandingPictureBox.Name = "_brandingPictureBox";
            this._brandingPictureBox.TabStop = false;
            // 
            // _printBannerStripPanel
            // 
            this._printBannerStripPanel.BackColor = global::System.Drawing.Color.DarkGray;
            resources.ApplyResources(this._printBannerStripPanel, "_printBannerStripPanel");
            this._printBannerStripPanel.Name = "_printBannerStripPanel";
            // 
            // _studyInfoLayoutPanel
            // 
            this._studyInfoLayoutPanel.BackColor = global::System.Drawing.SystemColors.ControlLight;
            resources.ApplyResources(this._studyInfoLayoutPanel, "_studyInfoLayoutPanel");
            this._studyInfoLayoutPanel.Controls.Add(this._prominentInfoTextBox, 0, 0);
            this._studyInfoLayoutPanel.Controls.Add(this._hideInfoButton, 1, 0);
            this._studyInfoLayoutPanel.Name = "_studyInfoLayoutPanel";
            // 
            // _prominentInfoTextBox
            // 
            this._prominentInfoTextBox.BackColor = global::System.Drawing.Color.Transparent;
            resources.ApplyResources(this._prominentInfoTextBox, "_prominentInfoTextBox");
            this._prominentInfoTextBox.Name = "_prominentInfoTextBox";
            // 
            // _hideInfoButton
            // 
            resources.ApplyResources(this._hideInfoButton, "_hideInfoButton");
            this._hideInfoButton.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.TabOpen2424;
            this._hideInfoButton.Name = "_hideInfoButton";
            this._hideInfoButton.UseVisualStyleBackColor = true;
            this._hideInfoButton.Click += new global::System.EventHandler(this._hideInfoButton_Click);
            // 
            // _ecgDisplayer
            // 
            resources.ApplyResources(this._ecgDisplayer, "_ecgDisplayer");
            this._ecgDisplayer.CalibrationPulse = 1F;
            this._ecgDisplayer.CurrentmVolt = 1.77F;
            this._ecgDisplayer.CurrentSecond = 0.68F;
            this._ecgDisplayer.ECGLayout = Meltavex.PACS.Graphics.Drawing.layoutECG.onelead;
            this._ecgDisplayer.GraphBackgroundColor = global::System.Drawing.SystemColors.Control;
            this._ecgDisplayer.IsComparison = false;
            this._ecgDisplayer.Name = "_ecgDisplayer";
            this._ecgDisplayer.Zoom = 1F;
            // 
            // _ecgInfoStrip
            // 
            resources.ApplyResources(this._ecgInfoStrip, "_ecgInfoStrip");
            this._ecgInfoStrip.CanSignAndSave = true;
            this._ecgInfoStrip.Name = "_ecgInfoStrip";
            this._ecgInfoStrip.SignAndSaveChecked = true;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this._tableLayoutPanel);
            this.MinimumSize = new global::System.Drawing.Size(825, 795);
            this.Name = "ECGPanel";
            this._tableLayoutPanel.ResumeLayout(false);
            this._tableLayoutPanel.PerformLayout();
            this._toolsPanel.ResumeLayout(false);
            this._toolsPanel.PerformLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this._bannerPictureBox)).EndInit();
            this._buttonsPanel.ResumeLayout(false);
            this._buttonsPanel.PerformLayout();
            this._calibrationPulseGroupBox.ResumeLayout(false);
            this._calibrationPulseGroupBox.PerformLayout();
            this._printBrandingTableLayoutPanel.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this._brandingPictureBox)).EndInit();
            this._studyInfoLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;
        private System.Windows.Forms.Panel _toolsPanel;
        private ECGDisplayer _ecgDisplayer;
        private System.Windows.Forms.PictureBox _bannerPictureBox;
        private System.Windows.Forms.Panel _buttonsPanel;
        private System.Windows.Forms.Button _rhythmBeatButton;
        private System.Windows.Forms.Button _superimpositionButton;
        private System.Windows.Forms.Button _uVMeasureToolButton;
        private System.Windows.Forms.Button _mSMeasureToolButton;
        private System.Windows.Forms.Button _replayButton;
        private System.Windows.Forms.Button _quickPrintButton;
        private System.Windows.Forms.Label _layoutLabel;
        private System.Windows.Forms.Label _secondsLabel;
        private System.Windows.Forms.Label _voltsLabel;
        private System.Windows.Forms.ComboBox _layoutComboBox;
        private System.Windows.Forms.ComboBox _secondsComboBox;
        private System.Windows.Forms.ComboBox _voltsComboBox;
        private System.Windows.Forms.GroupBox _calibrationPulseGroupBox;
        private System.Windows.Forms.CheckBox _halfuVCheckBox;
        private System.Windows.Forms.CheckBox _twiceuVCheckBox;
        private System.Windows.Forms.Button _printPreviewAndOptionsButton;
        private System.Windows.Forms.ToolTip _quickPrintToolTip;
        private ECGInfoStrip _ecgInfoStrip;
        private System.Windows.Forms.TableLayoutPanel _studyInfoLayoutPanel;
        private System.Windows.Forms.Label _prominentInfoTextBox;
        private System.Windows.Forms.PictureBox _brandingPictureBox;
        private System.Windows.Forms.Button _hideInfoButton;
        private System.Windows.Forms.ToolTip _hideInfoToolTip;
        private System.Windows.Forms.TableLayoutPanel _printBrandingTableLayoutPanel;
        private System.Windows.Forms.Panel _printBannerStripPanel;
        private System.Windows.Forms.ToolTip _printPreviewAndOptionsToolTip;
    }
}
