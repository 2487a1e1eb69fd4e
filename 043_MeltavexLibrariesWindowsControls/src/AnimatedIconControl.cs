/*
 * Cycles through the images of an ImageList on a WinForms timer and paints the current one
 * stretched over the client area. The ImageList setter and visibility changes both go through
 * UpdateTimer, which decides whether the timer runs. Each tick advances the shared frame index and
 * invalidates, and OnPaint draws whichever frame that index names.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Shows the images of an image list one after another, each for Delay milliseconds, scaled
    /// to the control. It runs while the control is visible and has images.
    /// </summary>
    public class AnimatedIconControl : Control
    {
        private readonly Timer _timer = new Timer();
        private ImageList _imageList;
        private int _frame;

        public AnimatedIconControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            _timer.Interval = 100;
            _timer.Tick += OnTimerTick;
        }

        /// <summary>
        /// Milliseconds each image is shown.
        /// </summary>
        public int Delay
        {
            get { return _timer.Interval; }
            set { _timer.Interval = value; }
        }

        /// <summary>
        /// The images shown in turn.
        /// </summary>
        public ImageList ImageList
        {
            get { return _imageList; }
            set
            {
                _imageList = value;
                // Restarting at the first frame keeps the index valid for the new list.
                _frame = 0;
                UpdateTimer();
                Invalidate();
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            UpdateTimer();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The index check covers a list that lost images after it was assigned; nothing is
            // drawn until a tick wraps the index back into range.
            if (_imageList != null && _frame < _imageList.Images.Count)
                e.Graphics.DrawImage(_imageList.Images[_frame], ClientRectangle);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Tick -= OnTimerTick;
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }

        private void UpdateTimer()
        {
            // A single image needs no animation, so the timer runs only with two or more images.
            // Adding images to a list that is already assigned does not start it; only a
            // visibility change or a new ImageList re-evaluates this.
            _timer.Enabled = Visible && _imageList != null && _imageList.Images.Count > 1;
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            if (_imageList == null || _imageList.Images.Count == 0)
                return;

            // Wraps to the first frame: with 3 images the index goes 0, 1, 2, 0. The empty check
            // above keeps the modulo from dividing by zero.
            _frame = (_frame + 1) % _imageList.Images.Count;
            Invalidate();
        }
    }
}
