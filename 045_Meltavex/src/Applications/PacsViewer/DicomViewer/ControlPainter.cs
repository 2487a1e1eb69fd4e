using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// Paints controls onto other surfaces (images for printing and reports).
    /// </summary>
    internal static class ControlPainter
    {
        /// <summary>
        /// Draws the control, with its children, at the origin of the graphics at its current size.
        /// </summary>
        public static void PaintControl(Graphics graphics, Control control)
        {
            if (control.Width <= 0 || control.Height <= 0)
                return;
            using (var bitmap = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
                graphics.DrawImage(bitmap, 0, 0, control.Width, control.Height);
            }
        }
    }
}
