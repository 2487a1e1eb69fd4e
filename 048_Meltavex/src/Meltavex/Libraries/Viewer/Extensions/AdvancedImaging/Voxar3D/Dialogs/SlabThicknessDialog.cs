using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D.Dialogs
{
  /// <summary>
  /// Dialog for setting the slab thickness.
  /// </summary>
  public class SlabThicknessDialog
    : Form
  {
    private IContainer components;
    private TextBox textBox1;
    private Button button1;
    private Button button2;
    private Label label1;

    /// <summary>Initialializes a new instance of the <see cref="SlabThicknessDialog"/> class.</summary>
    public SlabThicknessDialog()
    {
      // The resources applied here come from the embedded resource whose logical name must match
      // this class's full type name.
      InitializeComponent();
    }

    /// <summary>Gets or sets the slab thickness.</summary>
    /// <value>The slab thickness.</value>
    public int SlabThickness
    {
      get
      {
        // int.Parse throws a FormatException on empty or non-numeric text and an OverflowException
        // past the int range, so callers should read this only after an OK result.
        return int.Parse(textBox1.Text);
      }

      set
      {
        // Convert.ToString writes the value with the current culture, which int.Parse in the
        // getter also reads, so the round trip holds.
        textBox1.Text = Convert.ToString(value);
      }
    }

    /// <summary>
    /// Disposes of the resources (other than memory) used by the
    /// <see cref="SlabThicknessDialog" />.
    /// </summary>
    /// <param name="disposing">Indicates if managed objects should be disposed.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(SlabThicknessDialog));
      this.textBox1 = new TextBox();
      this.button1 = new Button();
      this.button2 = new Button();
      this.label1 = new Label();
      this.SuspendLayout();
      // 
      // textBox1
      // 
      resources.ApplyResources(this.textBox1, "textBox1");
      this.textBox1.Name = "textBox1";
      // 
      // button1
      // 
      this.button1.DialogResult = DialogResult.OK;
      resources.ApplyResources(this.button1, "button1");
      this.button1.Name = "button1";
      this.button1.UseVisualStyleBackColor = true;
      // 
      // button2
      // 
      this.button2.DialogResult = DialogResult.Cancel;
      resources.ApplyResources(this.button2, "button2");
      this.button2.Name = "button2";
      this.button2.UseVisualStyleBackColor = true;
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // SlabThicknessDialog
      // 
      this.AcceptButton = this.button1;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.CancelButton = this.button2;
      this.Controls.Add(this.label1);
      this.Controls.Add(this.button2);
      this.Controls.Add(this.button1);
      this.Controls.Add(this.textBox1);
      this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SlabThicknessDialog";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
