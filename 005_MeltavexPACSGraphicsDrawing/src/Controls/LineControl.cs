using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    /// <summary>
    /// A simple control to draw a horizontal line in a GUI. Draws a 1-pixel-wide black line, or a user defined line width and color.
    /// </summary>
    public partial class LineControl : Control
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LineControl()
        {
            InitializeComponent();
            // Defaults give a 1-pixel black line.
            LineColor = Color.Black;
            LineWidth = 1.0f;
        }

        /// <summary>
        /// Get or set the color of the line
        /// </summary>
        public Color LineColor { get; set; }

        /// <summary>
        /// Get or set the width of the line
        /// </summary>
        public float LineWidth { get; set; }

        /// <summary>
        /// Overridden OnPaint to draw the line
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
        {
            base.OnPaint(pe);
            // The line runs across the full width at half the height; in a control 10 high it sits
            // at y = 5.
            Point p1 = new Point(0, Height / 2);
            Point p2 = new Point(Width, Height / 2);
            Pen pen = new Pen(new SolidBrush(LineColor), LineWidth);
            pe.Graphics.DrawLine(pen, p1, p2);
        }
    }
}
