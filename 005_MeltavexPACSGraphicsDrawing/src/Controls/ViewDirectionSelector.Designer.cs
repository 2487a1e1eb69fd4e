using System;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Properties;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
  partial class ViewDirectionSelector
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
      lookBackward_button = new Button();
      lookUp_button = new Button();
      lookLeft_button = new Button();
      lookForward_button = new Button();
      lookDown_button = new Button();
      lookRight_button = new Button();
      SuspendLayout();
      // 
      // lookBackward_button
      // 
      lookBackward_button.Image = (System.Drawing.Image)Properties.Resources.CameraBackward2424;
      lookBackward_button.Location = new System.Drawing.Point(24, 24);
      lookBackward_button.Name = "lookBackward_button";
      lookBackward_button.Size = new System.Drawing.Size(24, 24);
      lookBackward_button.TabIndex = 0;
      lookBackward_button.UseVisualStyleBackColor = true;
      lookBackward_button.Click += new System.EventHandler(lookBackward_button_Click);
      // 
      // lookUp_button
      // 
      lookUp_button.Image = (System.Drawing.Image)Properties.Resources.LookUp2424;
      lookUp_button.Location = new System.Drawing.Point(37, 0);
      lookUp_button.Name = "lookUp_button";
      lookUp_button.Size = new System.Drawing.Size(24, 24);
      lookUp_button.TabIndex = 1;
      lookUp_button.UseVisualStyleBackColor = true;
      lookUp_button.Click += new System.EventHandler(lookUp_button_Click);
      // 
      // lookLeft_button
      // 
      lookLeft_button.Cursor = System.Windows.Forms.Cursors.Default;
      lookLeft_button.Image = (System.Drawing.Image)Properties.Resources.LookLeft2424;
      lookLeft_button.Location = new System.Drawing.Point(0, 24);
      lookLeft_button.Name = "lookLeft_button";
      lookLeft_button.Size = new System.Drawing.Size(24, 24);
      lookLeft_button.TabIndex = 2;
      lookLeft_button.UseVisualStyleBackColor = true;
      lookLeft_button.Click += new System.EventHandler(lookLeft_button_Click);
      // 
      // lookForward_button
      // 
      lookForward_button.Image = (System.Drawing.Image)Properties.Resources.CameraForward2424;
      lookForward_button.Location = new System.Drawing.Point(48, 24);
      lookForward_button.Name = "lookForward_button";
      lookForward_button.Size = new System.Drawing.Size(24, 24);
      lookForward_button.TabIndex = 3;
      lookForward_button.UseVisualStyleBackColor = true;
      lookForward_button.Click += new System.EventHandler(lookForward_button_Click);
      // 
      // lookDown_button
      // 
      lookDown_button.Image = (System.Drawing.Image)Properties.Resources.LookDown2424;
      lookDown_button.Location = new System.Drawing.Point(37, 48);
      lookDown_button.Name = "lookDown_button";
      lookDown_button.Size = new System.Drawing.Size(24, 24);
      lookDown_button.TabIndex = 4;
      lookDown_button.UseVisualStyleBackColor = true;
      lookDown_button.Click += new System.EventHandler(lookDown_button_Click);
      // 
      // lookRight_button
      // 
      lookRight_button.Image = (System.Drawing.Image)Properties.Resources.LookRight2424;
      lookRight_button.Location = new System.Drawing.Point(72, 24);
      lookRight_button.Name = "lookRight_button";
      lookRight_button.Size = new System.Drawing.Size(24, 24);
      lookRight_button.TabIndex = 5;
      lookRight_button.UseVisualStyleBackColor = true;
      lookRight_button.Click += new System.EventHandler(lookRight_button_Click);
      // 
      // ViewDirectionSelector
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      BackColor = System.Drawing.SystemColors.ControlLight;
      BorderStyle = BorderStyle.FixedSingle;
      Controls.Add(lookRight_button);
      Controls.Add(lookDown_button);
      Controls.Add(lookForward_button);
      Controls.Add(lookLeft_button);
      Controls.Add(lookUp_button);
      Controls.Add(lookBackward_button);
      Name = "ViewDirectionSelector";
      Size = new System.Drawing.Size(96, 72);
      ResumeLayout(false);
    }
    
    private Button lookBackward_button;
    private Button lookUp_button;
    private Button lookLeft_button;
    private Button lookForward_button;
    private Button lookDown_button;
    private Button lookRight_button;

    #endregion
  }
}
