namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    partial class TimelineControl2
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
            this.timeline_trackBar = new System.Windows.Forms.TrackBar();
            this.speed_trackBar = new System.Windows.Forms.TrackBar();
            this.speed_label = new System.Windows.Forms.Label();
            this.speedValue_label = new System.Windows.Forms.Label();
            this.mmSec_label = new System.Windows.Forms.Label();
            this.camera_button = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.timeline_trackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.speed_trackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // timeline_trackBar
            // 
            this.timeline_trackBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.timeline_trackBar.Location = new System.Drawing.Point(-2, -2);
            this.timeline_trackBar.Name = "timeline_trackBar";
            this.timeline_trackBar.Size = new System.Drawing.Size(184, 45);
            this.timeline_trackBar.TabIndex = 3;
            this.timeline_trackBar.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.timeline_trackBar.Scroll += new System.EventHandler(this.timeline_trackBar_Scroll);
            // 
            // speed_trackBar
            // 
            this.speed_trackBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.speed_trackBar.Location = new System.Drawing.Point(37, 34);
            this.speed_trackBar.Maximum = 160;
            this.speed_trackBar.Name = "speed_trackBar";
            this.speed_trackBar.Size = new System.Drawing.Size(113, 45);
            this.speed_trackBar.TabIndex = 4;
            this.speed_trackBar.TickFrequency = 20;
            this.speed_trackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.speed_trackBar.Value = 80;
            this.speed_trackBar.Scroll += new System.EventHandler(this.speed_trackBar_Scroll);
            // 
            // speed_label
            // 
            this.speed_label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.speed_label.AutoSize = true;
            this.speed_label.Location = new System.Drawing.Point(3, 46);
            this.speed_label.Name = "speed_label";
            this.speed_label.Size = new System.Drawing.Size(41, 13);
            this.speed_label.TabIndex = 11;
            this.speed_label.Text = "Speed:";
            this.speed_label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // speedValue_label
            // 
            this.speedValue_label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.speedValue_label.Location = new System.Drawing.Point(149, 46);
            this.speedValue_label.Name = "speedValue_label";
            this.speedValue_label.Size = new System.Drawing.Size(30, 13);
            this.speedValue_label.TabIndex = 13;
            this.speedValue_label.Text = "0.0";
            this.speedValue_label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // mmSec_label
            // 
            this.mmSec_label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mmSec_label.AutoSize = true;
            this.mmSec_label.Location = new System.Drawing.Point(175, 46);
            this.mmSec_label.Name = "mmSec_label";
            this.mmSec_label.Size = new System.Drawing.Size(31, 13);
            this.mmSec_label.TabIndex = 14;
            this.mmSec_label.Text = "cm/s";
            this.mmSec_label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // camera_button
            // 
            this.camera_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.camera_button.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.CameraForward2424;
            this.camera_button.Location = new System.Drawing.Point(180, 3);
            this.camera_button.Name = "camera_button";
            this.camera_button.Size = new System.Drawing.Size(26, 26);
            this.camera_button.TabIndex = 15;
            this.camera_button.UseVisualStyleBackColor = true;
            this.camera_button.Click += new System.EventHandler(this.camera_button_Click);
            // 
            // TimelineControl2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.camera_button);
            this.Controls.Add(this.mmSec_label);
            this.Controls.Add(this.speedValue_label);
            this.Controls.Add(this.speed_label);
            this.Controls.Add(this.speed_trackBar);
            this.Controls.Add(this.timeline_trackBar);
            this.Name = "TimelineControl2";
            this.Size = new System.Drawing.Size(210, 65);
            ((System.ComponentModel.ISupportInitialize)(this.timeline_trackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.speed_trackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.TrackBar timeline_trackBar;
        public System.Windows.Forms.TrackBar speed_trackBar;
        public System.Windows.Forms.Label speed_label;
        public System.Windows.Forms.Label speedValue_label;
        public System.Windows.Forms.Label mmSec_label;
        public System.Windows.Forms.Button camera_button;
    }
}
