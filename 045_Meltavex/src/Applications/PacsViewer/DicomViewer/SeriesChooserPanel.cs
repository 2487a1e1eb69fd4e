/*
 * A borderless panel fixed at 130 by 135 that paints its own frame after the base painting: a dark
 * outer ring, a light middle ring and a dark inner ring, each one pixel wide.
 * GetAdjustedClientRectangle returns the area inside that frame.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    public class SeriesChooserPanel : Panel
    {
        public SeriesChooserPanel()
        {
            this.AutoSize = false;
            this.BorderStyle = BorderStyle.None;
            this.Size = new System.Drawing.Size(130, 135);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The rectangle is shrunk by one pixel on every side before each later ring, so the
            // three rings nest without overlapping; e.g. a client 130 wide gives rings 130, 128
            // and 126 wide.
            var r = new Rectangle(this.ClientRectangle.X, this.ClientRectangle.Y, this.ClientRectangle.Width, this.ClientRectangle.Height);
            ControlPaint.DrawBorder(e.Graphics,
                                   r,
                                   SystemColors.ControlDarkDark, 1, ButtonBorderStyle.Solid,
                                   SystemColors.ControlDarkDark, 1, ButtonBorderStyle.Solid,
                                   SystemColors.ControlDarkDark, 1, ButtonBorderStyle.Solid,
                                   SystemColors.ControlDarkDark, 1, ButtonBorderStyle.Solid);

            r.Inflate(-1, -1);
            ControlPaint.DrawBorder(e.Graphics,
                                   r,
                                   SystemColors.ControlLight, 1, ButtonBorderStyle.Solid,
                                   SystemColors.ControlLight, 1, ButtonBorderStyle.Solid,
                                   SystemColors.ControlLight, 1, ButtonBorderStyle.Solid,
                                   SystemColors.ControlLight, 1, ButtonBorderStyle.Solid);

            r.Inflate(-1, -1);
            ControlPaint.DrawBorder(e.Graphics,
                                   r,
                                   SystemColors.ControlDarkDark, 1, ButtonBorderStyle.Solid,
                                   SystemColors.ControlDarkDark, 1, ButtonBorderStyle.Solid,
                                   SystemColors.ControlDarkDark, 1, ButtonBorderStyle.Solid,
                                   SystemColors.ControlDarkDark, 1, ButtonBorderStyle.Solid);
        }

        public Rectangle GetAdjustedClientRectangle()
        {
            // Three matches the three one-pixel rings that OnPaint draws, so anything laid out in
            // this rectangle stays clear of the frame; e.g. a 130 by 135 client becomes 124 by 129
            // at offset (3, 3).
            const int BorderSize = 3;
            var r = this.ClientRectangle;
            r.Inflate(-BorderSize, -BorderSize);

            return r;
        }
    }
}
