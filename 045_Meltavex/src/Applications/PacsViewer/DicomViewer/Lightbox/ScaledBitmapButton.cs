using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Lightbox
{
    /// <summary>
    /// A flat button that draws its ScaledImage stretched to the button's client area, so one bitmap
    /// serves every tab height (the study tab close button).
    /// </summary>
    internal class ScaledBitmapButton : Button
    {
        private Image _scaledImage;

        public ScaledBitmapButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
        }

        /// <summary>
        /// The image drawn over the whole button; setting it repaints the button.
        /// </summary>
        public Image ScaledImage
        {
            get { return _scaledImage; }
            set
            {
                _scaledImage = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (_scaledImage == null)
                return;

            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            e.Graphics.DrawImage(_scaledImage, ClientRectangle);
        }
    }
}
