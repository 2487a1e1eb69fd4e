using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Dialog that keeps itself wholly inside the working area of the screen it is on, wherever
    /// it is placed (for example centred on the mouse pointer near a screen edge).
    /// </summary>
    public class StayOnScreenDialog : System.Windows.Forms.Form
    {
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (this.WindowState == FormWindowState.Normal)
            {
                Rectangle area = Screen.FromRectangle(new Rectangle(x, y, width, height)).WorkingArea;
                x = System.Math.Max(area.Left, System.Math.Min(x, area.Right - width));
                y = System.Math.Max(area.Top, System.Math.Min(y, area.Bottom - height));
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }
    }
}
