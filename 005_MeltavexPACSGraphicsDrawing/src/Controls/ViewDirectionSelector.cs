using System;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Properties;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
  /// <summary>
  /// Control to manipulate the view direction as you move along the path
  /// </summary>
  public partial class ViewDirectionSelector : UserControl
  {
    /// <summary>
    /// Invoked when the user clicks a direction to view
    /// </summary>
    public event EndoViewDirChangeEventHandler CameraDirectionClicked;

    /// <summary>
    /// Create our control
    /// </summary>
    public ViewDirectionSelector()
    {
      // The designer lays the buttons out as a cross: Up above, Down below, and Left, Backward,
      // Forward, Right across the middle row.
      InitializeComponent();
    }

    /// <summary>
    /// Handle the user clicking to look forward
    /// </summary>
    private void lookForward_button_Click(object sender, EventArgs e)
    {
      // The event carries only the direction, not the sender, so listeners cannot tell which
      // selector raised it. With no subscriber the click does nothing.
      if (CameraDirectionClicked != null)
      {
        CameraDirectionClicked(EndoscopicDirection.Forward);
      }
    }

    /// <summary>
    /// Handle the user clicking to look backward
    /// </summary>
    private void lookBackward_button_Click(object sender, EventArgs e)
    {
      if (CameraDirectionClicked != null)
      {
        CameraDirectionClicked(EndoscopicDirection.Backward);
      }
    }

    /// <summary>
    /// Handle the user clicking to look up
    /// </summary>
    private void lookUp_button_Click(object sender, EventArgs e)
    {
      if (CameraDirectionClicked != null)
      {
        CameraDirectionClicked(EndoscopicDirection.Up);
      }
    }

    /// <summary>
    /// Handle the user clicking to look dowwn
    /// </summary>
    private void lookDown_button_Click(object sender, EventArgs e)
    {
      if (CameraDirectionClicked != null)
      {
        CameraDirectionClicked(EndoscopicDirection.Down);
      }
    }
    
    /// <summary>
    /// Handle the user clicking to look left
    /// </summary>
    private void lookLeft_button_Click(object sender, EventArgs e)
    {
      if (CameraDirectionClicked != null)
      {
        CameraDirectionClicked(EndoscopicDirection.Left);
      }
    }
    
    /// <summary>
    /// Handle the user clicking to look right
    /// </summary>
    private void lookRight_button_Click(object sender, EventArgs e)
    {
      if (CameraDirectionClicked != null)
      {
        CameraDirectionClicked(EndoscopicDirection.Right);
      }
    }

    /// <summary>
    /// Release our unmanaged resources
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
