namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    using System.Drawing;
    using System.Windows.Forms;

    using Meltavex.Libraries.WindowsControls;

    /// <summary>
    /// Transparent panel that draws a text, one line per comma-separated part
    /// </summary>
    public class TransparentTextPanel : TransparentPanel
    {
        /// <summary>
        /// The text to display
        /// </summary>
        private string _displayText;

        /// <summary>
        /// Initializes a new instance of the TransparentTextPanel class.
        /// </summary>
        public TransparentTextPanel()
        {
        }

        /// <summary>
        /// Gets or sets the text to display
        /// </summary>
        public string DisplayText
        {
            get { return _displayText; }
            set
            {
                _displayText = value;
                this.InvalidateEx();
            }
        }

        /// <summary>
        /// Draws the display text
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            string text = DisplayText;
            if (text != null)
            {
                // Each comma starts a new line indented by three spaces, so "A, B" is drawn on two
                // lines.
                text = text.Replace(",", "\r\n   ");
            }

            // The check is made on Text, not on DisplayText, before drawing.
            if (this.Text != null)
            {
                graphics.DrawString(text, SystemFonts.DefaultFont, new SolidBrush(this.ForeColor), new PointF(0f, 0f));
            }
        }
    }
}
