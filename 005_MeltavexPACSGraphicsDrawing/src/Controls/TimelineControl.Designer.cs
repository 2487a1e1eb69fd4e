using System;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Properties;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
  partial class TimelineControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// THe speed track that is controllable
    /// </summary>
    public TrackBar timeline_trackBar;

    /// <summary>
    /// The speed at which to run the timeline
    /// </summary>
    public TrackBar speed_trackBar;
    
    /// <summary>
    /// Start running the path
    /// </summary>
    public Button playReverse_button;

    /// <summary>
    /// Pause the path from its current spot
    /// </summary>
    public Button pause_button;

    /// <summary>
    /// Go forward on the path
    /// </summary>
    public Button playForward_button;

    /// <summary>
    /// Used to know where we are speedwise
    /// </summary>
    public Label speed_label;

    /// <summary>
    /// Used to indicate where we are speedwise
    /// </summary>
    public Label speedValue_label;

    /// <summary>
    /// Used to indicate the speed metric
    /// </summary>
    public Label mmSec_label;

    /// <summary>
    /// Bring up a directional control to indicate where the camera is facing
    /// </summary>
    public Button camera_button;

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      timeline_trackBar = new TrackBar();
      speed_trackBar = new TrackBar();
      playReverse_button = new Button();
      pause_button = new Button();
      playForward_button = new Button();
      speed_label = new Label();
      speedValue_label = new Label();
      mmSec_label = new Label();
      camera_button = new Button();
      ((System.ComponentModel.ISupportInitialize)(timeline_trackBar)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(speed_trackBar)).BeginInit();
      SuspendLayout();
      // 
      // timeline_trackBar
      // 
      timeline_trackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
      timeline_trackBar.Location = new System.Drawing.Point(-2, -2);
      timeline_trackBar.Name = "timeline_trackBar";
      timeline_trackBar.Size = new System.Drawing.Size(184, 45);
      timeline_trackBar.TabIndex = 3;
      timeline_trackBar.TickStyle = System.Windows.Forms.TickStyle.Both;
      timeline_trackBar.Scroll += new System.EventHandler(timeline_trackBar_Scroll);
      // 
      // speed_trackBar
      // 
      speed_trackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
      speed_trackBar.Location = new System.Drawing.Point(173, -5);
      speed_trackBar.Maximum = 80;
      speed_trackBar.Name = "speed_trackBar";
      speed_trackBar.Orientation = System.Windows.Forms.Orientation.Vertical;
      speed_trackBar.Size = new System.Drawing.Size(45, 63);
      speed_trackBar.TabIndex = 4;
      speed_trackBar.TickFrequency = 10;
      speed_trackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
      speed_trackBar.Scroll += new System.EventHandler(speed_trackBar_Scroll);
      // 
      // playReverse_button
      // 
      playReverse_button.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
      playReverse_button.Image = Properties.Resources.PlayReverse3636;
      playReverse_button.Location = new System.Drawing.Point(16, 35);
      playReverse_button.Name = "playReverse_button";
      playReverse_button.Size = new System.Drawing.Size(30, 30);
      playReverse_button.TabIndex = 6;
      playReverse_button.UseVisualStyleBackColor = true;
      playReverse_button.Click += new System.EventHandler(playReverse_button_Click);
      // 
      // pause_button
      // 
      pause_button.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
      pause_button.Image = Properties.Resources.Pause3636;
      pause_button.Location = new System.Drawing.Point(46, 35);
      pause_button.Name = "pause_button";
      pause_button.Size = new System.Drawing.Size(24, 30);
      pause_button.TabIndex = 7;
      pause_button.UseVisualStyleBackColor = true;
      pause_button.Click += new System.EventHandler(pause_button_Click);
      // 
      // playForward_button
      // 
      playForward_button.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
      playForward_button.Image = Properties.Resources.PlayForward3636;
      playForward_button.Location = new System.Drawing.Point(70, 35);
      playForward_button.Name = "playForward_button";
      playForward_button.Size = new System.Drawing.Size(33, 30);
      playForward_button.TabIndex = 8;
      playForward_button.UseVisualStyleBackColor = true;
      playForward_button.Click += new System.EventHandler(playForward_button_Click);
      // 
      // speed_label
      // 
      speed_label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
      speed_label.AutoSize = true;
      speed_label.Location = new System.Drawing.Point(138, 36);
      speed_label.Name = "speed_label";
      speed_label.Size = new System.Drawing.Size(41, 13);
      speed_label.TabIndex = 11;
      speed_label.Text = "Speed:";
      speed_label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // speedValue_label
      // 
      speedValue_label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
      speedValue_label.Location = new System.Drawing.Point(149, 49);
      speedValue_label.Name = "speedValue_label";
      speedValue_label.Size = new System.Drawing.Size(30, 13);
      speedValue_label.TabIndex = 13;
      speedValue_label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // mmSec_label
      // 
      mmSec_label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
      mmSec_label.AutoSize = true;
      mmSec_label.Location = new System.Drawing.Point(175, 49);
      mmSec_label.Name = "mmSec_label";
      mmSec_label.Size = new System.Drawing.Size(31, 13);
      mmSec_label.TabIndex = 14;
      mmSec_label.Text = "cm/s";
      mmSec_label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // camera_button
      // 
      camera_button.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
      camera_button.Image = Properties.Resources.CameraForward2424;
      camera_button.Location = new System.Drawing.Point(113, 37);
      camera_button.Name = "camera_button";
      camera_button.Size = new System.Drawing.Size(26, 26);
      camera_button.TabIndex = 15;
      camera_button.UseVisualStyleBackColor = true;
      camera_button.Click += new System.EventHandler(camera_button_Click);
      // 
      // TimelineControl
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      BackColor = System.Drawing.SystemColors.ControlLight;
      Controls.Add(camera_button);
      Controls.Add(mmSec_label);
      Controls.Add(speedValue_label);
      Controls.Add(speed_label);
      Controls.Add(playForward_button);
      Controls.Add(pause_button);
      Controls.Add(playReverse_button);
      Controls.Add(speed_trackBar);
      Controls.Add(timeline_trackBar);
      Name = "TimelineControl";
      Size = new System.Drawing.Size(210, 65);
      ((System.ComponentModel.ISupportInitialize)(timeline_trackBar)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(speed_trackBar)).EndInit();
      ResumeLayout(false);
      PerformLayout();

    }

    #endregion
  }
}
