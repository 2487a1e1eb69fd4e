using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.DesignMatrix
{
    /// <summary>
    /// Shows a matrix (given row by row, w columns and h rows) as a gray image, one cell per
    /// value, scaled from the smallest value (black) to the largest (white).
    /// </summary>
    public class MatrixDisplay : Form
    {
        public MatrixDisplay(IList<double> values, int w, int h)
        {
            Text = string.Format("{0} x {1}", h, w);
            var bitmap = new Bitmap(Math.Max(1, w), Math.Max(1, h));
            double min = values.Count > 0 ? values.Min() : 0;
            double max = values.Count > 0 ? values.Max() : 0;
            double range = max > min ? max - min : 1;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int gray = (int)Math.Round(255 * (values[y * w + x] - min) / range);
                    bitmap.SetPixel(x, y, Color.FromArgb(gray, gray, gray));
                }
            var picture = new PictureBox { Dock = DockStyle.Fill, Image = bitmap, SizeMode = PictureBoxSizeMode.StretchImage };
            Controls.Add(picture);
            Width = 400;
            Height = 600;
        }
    }
}
