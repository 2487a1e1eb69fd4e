/*
 * A flat slider control that converts between mouse positions and Value in both directions.
 * Pressing or dragging with the left button passes the x position through ValueAt. The result goes
 * to the Value setter, which repaints and raises ValueChanged only when the number actually
 * changes. OnPaint does the reverse mapping to place the thumb, so a click lands the thumb's
 * centre under the pointer. The range and thumb-size setters only repaint; they never adjust
 * Value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Flat horizontal slider: a line with a thumb of ThumbWidth by ThumbHeight drawn in ForeColor.
    /// Clicking or dragging moves the thumb and sets Value between MinValue and MaxValue;
    /// ShowGrip false hides the thumb. ValueChanged is raised whenever Value changes.
    /// </summary>
    public class SliderBar : Control
    {
        private int minValue;
        private int maxValue = 10;
        /// <summary>
        /// Not clamped to MinValue..MaxValue by any setter; only painting clamps it.
        /// </summary>
        private int value;
        private bool showGrip = true;
        private int thumbWidth = 8;
        private int thumbHeight = 15;


        public event EventHandler ValueChanged;


        public SliderBar()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }


        public int MinValue
        {
            get
            {
                return this.minValue;
            }
            set
            {
                this.minValue = value;
                this.Invalidate();
            }
        }


        public int MaxValue
        {
            get
            {
                return this.maxValue;
            }
            set
            {
                this.maxValue = value;
                this.Invalidate();
            }
        }


        public int Value
        {
            get
            {
                return this.value;
            }
            set
            {
                // The equality check means a drag that stays on one value raises no further
                // ValueChanged events.
                if (this.value != value)
                {
                    this.value = value;
                    this.Invalidate();
                    if (this.ValueChanged != null)
                    {
                        this.ValueChanged(this, EventArgs.Empty);
                    }
                }
            }
        }


        public bool ShowGrip
        {
            get
            {
                return this.showGrip;
            }
            set
            {
                this.showGrip = value;
                this.Invalidate();
            }
        }


        public int ThumbWidth
        {
            get
            {
                return this.thumbWidth;
            }
            set
            {
                this.thumbWidth = value;
                this.Invalidate();
            }
        }


        public int ThumbHeight
        {
            get
            {
                return this.thumbHeight;
            }
            set
            {
                this.thumbHeight = value;
                this.Invalidate();
            }
        }


        /// <summary>
        /// Value under the given x position, within MinValue..MaxValue.
        /// </summary>
        private int ValueAt(int x)
        {
            // The thumb centre can travel from thumbWidth/2 to Width - thumbWidth/2, so the usable
            // track is Width minus one thumb width.
            int track = this.Width - this.thumbWidth;
            if (track <= 0 || this.maxValue <= this.minValue)
            {
                return this.minValue;
            }
            // Example: Width 108, thumbWidth 8, range 0..10 gives track 100. At x = 54, the
            // fraction is (54 - 4) / 100 = 0.5, so the value is 5. At x = 0 the fraction is
            // negative and is clamped to 0, giving MinValue.
            double fraction = (double)(x - this.thumbWidth / 2) / track;
            fraction = Math.Max(0.0, Math.Min(1.0, fraction));
            // Math.Round rounds halves to even, so a fraction of 0.25 over a range of 10 gives
            // 2.5, which becomes 2.
            return this.minValue + (int)Math.Round(fraction * (this.maxValue - this.minValue));
        }


        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                this.Value = this.ValueAt(e.X);
            }
        }


        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // e.Button holds the pressed button during a move, so this acts as dragging.
            if (e.Button == MouseButtons.Left)
            {
                this.Value = this.ValueAt(e.X);
            }
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            int middle = this.Height / 2;
            using (Pen pen = new Pen(this.ForeColor))
            {
                // The line spans only the range the thumb centre can reach.
                e.Graphics.DrawLine(pen, this.thumbWidth / 2, middle, this.Width - this.thumbWidth / 2, middle);
            }
            if (!this.showGrip)
            {
                return;
            }
            int range = this.maxValue - this.minValue;
            // Clamping keeps an out-of-range Value from drawing the thumb outside the control.
            int clamped = Math.Max(this.minValue, Math.Min(this.value, this.maxValue));
            // The long cast keeps the product from overflowing int. Example: Value 5, range 0..10,
            // Width 108, thumbWidth 8 gives 5 * 100 / 10 = 50, so the thumb's centre is at 54,
            // matching ValueAt. An empty range puts the thumb at the left edge.
            int x = range <= 0 ? 0 : (int)((long)(clamped - this.minValue) * (this.Width - this.thumbWidth) / range);
            Rectangle thumb = new Rectangle(x, middle - this.thumbHeight / 2, this.thumbWidth, this.thumbHeight);
            using (Brush brush = new SolidBrush(this.ForeColor))
            {
                e.Graphics.FillRectangle(brush, thumb);
            }
        }
    }
}
