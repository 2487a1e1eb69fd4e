namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    partial class CineLayoutControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CineLayoutControl));
            this._desiredFramerate = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this._preferredPlaybackSequenceCombo = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this._autoStartCheckBox = new System.Windows.Forms.CheckBox();
            this._useDicomFrameRate = new System.Windows.Forms.CheckBox();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this._desiredFramerate)).BeginInit();
            this.SuspendLayout();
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
            this._desiredFramerate.ValueChanged += new System.EventHandler(this.OnPropertyChanged);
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
            this._preferredPlaybackSequenceCombo.SelectedIndexChanged += new System.EventHandler(this.OnPropertyChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _autoStartCheckBox
            // 
            resources.ApplyResources(this._autoStartCheckBox, "_autoStartCheckBox");
            this._autoStartCheckBox.Name = "_autoStartCheckBox";
            this._autoStartCheckBox.UseVisualStyleBackColor = true;
            this._autoStartCheckBox.CheckedChanged += new System.EventHandler(this.OnPropertyChanged);
            // 
            // _useDicomFrameRate
            // 
            resources.ApplyResources(this._useDicomFrameRate, "_useDicomFrameRate");
            this._useDicomFrameRate.Name = "_useDicomFrameRate";
            this._toolTip.SetToolTip(this._useDicomFrameRate, resources.GetString("_useDicomFrameRate.ToolTip"));
            this._useDicomFrameRate.UseVisualStyleBackColor = true;
            // 
            // CineLayoutControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._useDicomFrameRate);
            this.Controls.Add(this._autoStartCheckBox);
            this.Controls.Add(this._desiredFramerate);
            this.Controls.Add(this.label3);
            this.Controls.Add(this._preferredPlaybackSequenceCombo);
            this.Controls.Add(this.label2);
            this.Name = "CineLayoutControl";
            ((System.ComponentModel.ISupportInitialize)(this._desiredFramerate)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.NumericUpDown _desiredFramerate;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox _preferredPlaybackSequenceCombo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox _autoStartCheckBox;
        private System.Windows.Forms.CheckBox _useDicomFrameRate;
        private System.Windows.Forms.ToolTip _toolTip;
    }
}
