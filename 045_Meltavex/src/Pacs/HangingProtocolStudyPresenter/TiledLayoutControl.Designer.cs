namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    partial class TiledLayoutControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TiledLayoutControl));
            this._rowsColsLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._layoutButton = new System.Windows.Forms.Button();
            this._zoom = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this._levelLabel = new System.Windows.Forms.Label();
            this._zoomLevel = new System.Windows.Forms.MaskedTextBox();
            this._cineBox = new System.Windows.Forms.GroupBox();
            this._useDicomFrameRate = new System.Windows.Forms.CheckBox();
            this._autoStartCheckBox = new System.Windows.Forms.CheckBox();
            this._desiredFramerate = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this._preferredPlaybackSequenceCombo = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._cineBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._desiredFramerate)).BeginInit();
            this.SuspendLayout();
            // 
            // _rowsColsLabel
            // 
            resources.ApplyResources(this._rowsColsLabel, "_rowsColsLabel");
            this._rowsColsLabel.Name = "_rowsColsLabel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _layoutButton
            // 
            resources.ApplyResources(this._layoutButton, "_layoutButton");
            this._layoutButton.Name = "_layoutButton";
            this._layoutButton.UseVisualStyleBackColor = true;
            this._layoutButton.Click += new System.EventHandler(this.OnSelectLayoutClicked);
            // 
            // _zoom
            // 
            this._zoom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._zoom.FormattingEnabled = true;
            resources.ApplyResources(this._zoom, "_zoom");
            this._zoom.Name = "_zoom";
            this._zoom.SelectedIndexChanged += new System.EventHandler(this.OnZoomSelectionChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _levelLabel
            // 
            resources.ApplyResources(this._levelLabel, "_levelLabel");
            this._levelLabel.Name = "_levelLabel";
            this._toolTip.SetToolTip(this._levelLabel, resources.GetString("_levelLabel.ToolTip"));
            // 
            // _zoomLevel
            // 
            resources.ApplyResources(this._zoomLevel, "_zoomLevel");
            this._zoomLevel.Name = "_zoomLevel";
            this._zoomLevel.Validating += new System.ComponentModel.CancelEventHandler(this.OnZoomLevelValidating);
            this._zoomLevel.Validated += new System.EventHandler(this.OnZoomLevelValidated);
            this._zoomLevel.TextChanged += new System.EventHandler(this.OnZoomLevelTextChanged);
            // 
            // _cineBox
            // 
            this._cineBox.Controls.Add(this._useDicomFrameRate);
            this._cineBox.Controls.Add(this._autoStartCheckBox);
            this._cineBox.Controls.Add(this._desiredFramerate);
            this._cineBox.Controls.Add(this.label3);
            this._cineBox.Controls.Add(this._preferredPlaybackSequenceCombo);
            this._cineBox.Controls.Add(this.label4);
            resources.ApplyResources(this._cineBox, "_cineBox");
            this._cineBox.Name = "_cineBox";
            this._cineBox.TabStop = false;
            this._toolTip.SetToolTip(this._cineBox, resources.GetString("_cineBox.ToolTip"));
            // 
            // _useDicomFrameRate
            // 
            resources.ApplyResources(this._useDicomFrameRate, "_useDicomFrameRate");
            this._useDicomFrameRate.Name = "_useDicomFrameRate";
            this._toolTip.SetToolTip(this._useDicomFrameRate, resources.GetString("_useDicomFrameRate.ToolTip"));
            this._useDicomFrameRate.UseVisualStyleBackColor = true;
            this._useDicomFrameRate.CheckedChanged += new System.EventHandler(this.OnUseDicomFrameRatechanged);
            // 
            // _autoStartCheckBox
            // 
            resources.ApplyResources(this._autoStartCheckBox, "_autoStartCheckBox");
            this._autoStartCheckBox.Name = "_autoStartCheckBox";
            this._autoStartCheckBox.UseVisualStyleBackColor = true;
            this._autoStartCheckBox.CheckedChanged += new System.EventHandler(this.OnAutoStartChanged);
            // 
            // _desiredFramerate
            // 
            resources.ApplyResources(this._desiredFramerate, "_desiredFramerate");
            this._desiredFramerate.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this._desiredFramerate.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this._desiredFramerate.Name = "_desiredFramerate";
            this._desiredFramerate.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this._desiredFramerate.ValueChanged += new System.EventHandler(this.OnFrameRateChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _preferredPlaybackSequenceCombo
            // 
            this._preferredPlaybackSequenceCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._preferredPlaybackSequenceCombo.FormattingEnabled = true;
            resources.ApplyResources(this._preferredPlaybackSequenceCombo, "_preferredPlaybackSequenceCombo");
            this._preferredPlaybackSequenceCombo.Name = "_preferredPlaybackSequenceCombo";
            this._preferredPlaybackSequenceCombo.SelectedIndexChanged += new System.EventHandler(this.OnPlaybackSequencingChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // TiledLayoutControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._cineBox);
            this.Controls.Add(this._zoomLevel);
            this.Controls.Add(this._levelLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._zoom);
            this.Controls.Add(this._rowsColsLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._layoutButton);
            this.Name = "TiledLayoutControl";
            this._cineBox.ResumeLayout(false);
            this._cineBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._desiredFramerate)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label _rowsColsLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button _layoutButton;
        private System.Windows.Forms.ComboBox _zoom;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label _levelLabel;
        private System.Windows.Forms.MaskedTextBox _zoomLevel;
        private System.Windows.Forms.GroupBox _cineBox;
        private System.Windows.Forms.CheckBox _useDicomFrameRate;
        private System.Windows.Forms.CheckBox _autoStartCheckBox;
        private System.Windows.Forms.NumericUpDown _desiredFramerate;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox _preferredPlaybackSequenceCombo;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ToolTip _toolTip;

    }
}
