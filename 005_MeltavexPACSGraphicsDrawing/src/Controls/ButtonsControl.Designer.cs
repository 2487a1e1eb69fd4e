using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
  partial class ButtonsControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// The FlowLayoutPanel that arranges the buttons 
    /// </summary>
    private FlowLayoutPanel _layoutPanel;

    /// <summary>
    /// The global tool-tip element for all buttons
    /// </summary>
    private ToolTip _toolTip;

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this._layoutPanel = new System.Windows.Forms.FlowLayoutPanel();
      this._toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.SuspendLayout();
      // 
      // _layoutPanel
      // 
      this._layoutPanel.AutoSize = true;
      this._layoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this._layoutPanel.BackColor = System.Drawing.Color.Transparent;
      this._layoutPanel.Location = new System.Drawing.Point(0, 0);
      this._layoutPanel.Margin = new System.Windows.Forms.Padding(0);
      this._layoutPanel.Name = "_layoutPanel";
      this._layoutPanel.Size = new System.Drawing.Size(0, 0);
      this._layoutPanel.TabIndex = 0;
      // 
      // _toolTip
      // 
      this._toolTip.ShowAlways = true;
      // 
      // ButtonsControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.BackColor = System.Drawing.Color.Black;
      this.Controls.Add(this._layoutPanel);
      this.Margin = new System.Windows.Forms.Padding(0);
      this.Name = "ButtonsControl";
      this.Size = new System.Drawing.Size(0, 0);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
