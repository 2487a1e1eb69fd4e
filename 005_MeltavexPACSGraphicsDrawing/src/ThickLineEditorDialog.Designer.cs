namespace Meltavex.PACS.Graphics.Drawing
{
    partial class ThickLineEditorDialog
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThickLineEditorDialog));
            this.update_button = new System.Windows.Forms.Button();
            this.close_button = new System.Windows.Forms.Button();
            this.endCap_comboBox = new System.Windows.Forms.ComboBox();
            this.midCap_comboBox = new System.Windows.Forms.ComboBox();
            this.lineType_comboBox = new System.Windows.Forms.ComboBox();
            this.lineType_label = new System.Windows.Forms.Label();
            this.endCap_label = new System.Windows.Forms.Label();
            this.midCap_label = new System.Windows.Forms.Label();
            this.dropShadowThickness_label = new System.Windows.Forms.Label();
            this.thickness_label = new System.Windows.Forms.Label();
            this.dropShadowThickness_textBox = new System.Windows.Forms.TextBox();
            this.thickness_textBox = new System.Windows.Forms.TextBox();
            this.dropShadowHorizOffset_textBox = new System.Windows.Forms.TextBox();
            this.dropShadowHorizOffset_label = new System.Windows.Forms.Label();
            this.dropShadowVertOffset_textBox = new System.Windows.Forms.TextBox();
            this.dropShadowVertOffset_label = new System.Windows.Forms.Label();
            this.dropShadowTransparency_trackBar = new System.Windows.Forms.TrackBar();
            this.dropShadowTransparency_label = new System.Windows.Forms.Label();
            this.dropShadowTransparency_textBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.dropShadowTransparency_trackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // update_button
            // 
            resources.ApplyResources(this.update_button, "update_button");
            this.update_button.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.update_button.Name = "update_button";
            this.update_button.UseVisualStyleBackColor = false;
            this.update_button.Click += new System.EventHandler(this.update_button_Click);
            // 
            // close_button
            // 
            resources.ApplyResources(this.close_button, "close_button");
            this.close_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.close_button.Name = "close_button";
            this.close_button.UseVisualStyleBackColor = true;
            this.close_button.Click += new System.EventHandler(this.cancel_button_Click);
            // 
            // endCap_comboBox
            // 
            this.endCap_comboBox.FormattingEnabled = true;
            resources.ApplyResources(this.endCap_comboBox, "endCap_comboBox");
            this.endCap_comboBox.Name = "endCap_comboBox";
            // 
            // midCap_comboBox
            // 
            this.midCap_comboBox.FormattingEnabled = true;
            resources.ApplyResources(this.midCap_comboBox, "midCap_comboBox");
            this.midCap_comboBox.Name = "midCap_comboBox";
            // 
            // lineType_comboBox
            // 
            this.lineType_comboBox.FormattingEnabled = true;
            resources.ApplyResources(this.lineType_comboBox, "lineType_comboBox");
            this.lineType_comboBox.Name = "lineType_comboBox";
            // 
            // lineType_label
            // 
            resources.ApplyResources(this.lineType_label, "lineType_label");
            this.lineType_label.Name = "lineType_label";
            // 
            // endCap_label
            // 
            resources.ApplyResources(this.endCap_label, "endCap_label");
            this.endCap_label.Name = "endCap_label";
            // 
            // midCap_label
            // 
            resources.ApplyResources(this.midCap_label, "midCap_label");
            this.midCap_label.Name = "midCap_label";
            // 
            // dropShadowThickness_label
            // 
            resources.ApplyResources(this.dropShadowThickness_label, "dropShadowThickness_label");
            this.dropShadowThickness_label.Name = "dropShadowThickness_label";
            // 
            // thickness_label
            // 
            resources.ApplyResources(this.thickness_label, "thickness_label");
            this.thickness_label.Name = "thickness_label";
            // 
            // dropShadowThickness_textBox
            // 
            resources.ApplyResources(this.dropShadowThickness_textBox, "dropShadowThickness_textBox");
            this.dropShadowThickness_textBox.Name = "dropShadowThickness_textBox";
            // 
            // thickness_textBox
            // 
            resources.ApplyResources(this.thickness_textBox, "thickness_textBox");
            this.thickness_textBox.Name = "thickness_textBox";
            // 
            // dropShadowHorizOffset_textBox
            // 
            resources.ApplyResources(this.dropShadowHorizOffset_textBox, "dropShadowHorizOffset_textBox");
            this.dropShadowHorizOffset_textBox.Name = "dropShadowHorizOffset_textBox";
            // 
            // dropShadowHorizOffset_label
            // 
            resources.ApplyResources(this.dropShadowHorizOffset_label, "dropShadowHorizOffset_label");
            this.dropShadowHorizOffset_label.Name = "dropShadowHorizOffset_label";
            // 
            // dropShadowVertOffset_textBox
            // 
            resources.ApplyResources(this.dropShadowVertOffset_textBox, "dropShadowVertOffset_textBox");
            this.dropShadowVertOffset_textBox.Name = "dropShadowVertOffset_textBox";
            // 
            // dropShadowVertOffset_label
            // 
            resources.ApplyResources(this.dropShadowVertOffset_label, "dropShadowVertOffset_label");
            this.dropShadowVertOffset_label.Name = "dropShadowVertOffset_label";
            // 
            // dropShadowTransparency_trackBar
            // 
            this.dropShadowTransparency_trackBar.LargeChange = 10;
            resources.ApplyResources(this.dropShadowTransparency_trackBar, "dropShadowTransparency_trackBar");
            this.dropShadowTransparency_trackBar.Maximum = 255;
            this.dropShadowTransparency_trackBar.Name = "dropShadowTransparency_trackBar";
            this.dropShadowTransparency_trackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.dropShadowTransparency_trackBar.Value = 255;
            this.dropShadowTransparency_trackBar.Scroll += new System.EventHandler(this.transparency_trackBar_Scroll);
            // 
            // dropShadowTransparency_label
            // 
            resources.ApplyResources(this.dropShadowTransparency_label, "dropShadowTransparency_label");
            this.dropShadowTransparency_label.Name = "dropShadowTransparency_label";
            // 
            // dropShadowTransparency_textBox
            // 
            resources.ApplyResources(this.dropShadowTransparency_textBox, "dropShadowTransparency_textBox");
            this.dropShadowTransparency_textBox.Name = "dropShadowTransparency_textBox";
            this.dropShadowTransparency_textBox.TextChanged += new System.EventHandler(this.transparency_textBox_TextChanged);
            // 
            // ThickLineEditorDialog
            // 
            this.AcceptButton = this.update_button;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.close_button;
            this.Controls.Add(this.dropShadowTransparency_textBox);
            this.Controls.Add(this.dropShadowTransparency_label);
            this.Controls.Add(this.dropShadowTransparency_trackBar);
            this.Controls.Add(this.dropShadowVertOffset_textBox);
            this.Controls.Add(this.dropShadowVertOffset_label);
            this.Controls.Add(this.dropShadowHorizOffset_textBox);
            this.Controls.Add(this.dropShadowHorizOffset_label);
            this.Controls.Add(this.thickness_textBox);
            this.Controls.Add(this.dropShadowThickness_textBox);
            this.Controls.Add(this.thickness_label);
            this.Controls.Add(this.dropShadowThickness_label);
            this.Controls.Add(this.midCap_label);
            this.Controls.Add(this.endCap_label);
            this.Controls.Add(this.lineType_label);
            this.Controls.Add(this.lineType_comboBox);
            this.Controls.Add(this.midCap_comboBox);
            this.Controls.Add(this.endCap_comboBox);
            this.Controls.Add(this.close_button);
            this.Controls.Add(this.update_button);
            this.Name = "ThickLineEditorDialog";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.dropShadowTransparency_trackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button update_button;
        private System.Windows.Forms.Button close_button;
        private System.Windows.Forms.ComboBox endCap_comboBox;
        private System.Windows.Forms.ComboBox midCap_comboBox;
        private System.Windows.Forms.ComboBox lineType_comboBox;
        private System.Windows.Forms.Label lineType_label;
        private System.Windows.Forms.Label endCap_label;
        private System.Windows.Forms.Label midCap_label;
        private System.Windows.Forms.Label dropShadowThickness_label;
        private System.Windows.Forms.Label thickness_label;
        private System.Windows.Forms.TextBox dropShadowThickness_textBox;
        private System.Windows.Forms.TextBox thickness_textBox;
        private System.Windows.Forms.TextBox dropShadowHorizOffset_textBox;
        private System.Windows.Forms.Label dropShadowHorizOffset_label;
        private System.Windows.Forms.TextBox dropShadowVertOffset_textBox;
        private System.Windows.Forms.Label dropShadowVertOffset_label;
        private System.Windows.Forms.TrackBar dropShadowTransparency_trackBar;
        private System.Windows.Forms.Label dropShadowTransparency_label;
        private System.Windows.Forms.TextBox dropShadowTransparency_textBox;
    }
}
