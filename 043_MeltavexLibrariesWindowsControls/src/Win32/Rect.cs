using N = System.Drawing;
using Nf = System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Field order matches the native RECT layout: left, top, right, bottom.
    /// </summary>
    public struct Rect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        #region Rect - Constructor

        /// <summary>
        /// Instantiate a Rect using winapi parameters
        /// </summary>
        /// <param name="left">Left position of the rectangle</param>
        /// <param name="top">Top position of the rectangle</param>
        /// <param name="right">Right position of the rectangle</param>
        /// <param name="bottom">Bottom position of the rectangle</param>
        public Rect(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        #endregion

        #region Rect - Properties - RECT

        /// <summary>
        /// Converts to a System.Drawing Rectangle with width = right - left and height = bottom -
        /// top. For example, (10,20,110,70) becomes a 100x50 rectangle at (10,20).
        /// </summary>
        public N.Rectangle RECT
        {
            get { return new N.Rectangle(this.left, this.top, this.right - this.left, this.bottom - this.top); }
        }

        #endregion


        #region Rect - Methods - FromX

        /// <summary>
        /// Creates a standard Rect from an x,y,width, height
        /// </summary>
        /// <param name="x">The leftmost point. This must be smaller than the siding parameter x + width</param>
        /// <param name="y">The topmost point. This must be smaller than the siding parameter y + height</param>
        /// <param name="width">The width of the rectangle. This must be a positive number for appropriate intended behavior.</param>
        /// <param name="height">The height of the rectangle. This must be a positive number for appropriate intended behavior.</param>
        /// <returns>A standard Rect</returns>
        public static Rect FromXYWH(int x, int y, int width, int height)
        {
            // Right and bottom are exclusive: (5,5,10,4) gives right=15 and bottom=9. A negative
            // width yields right < left.
            return new Rect(x, y, x + width, y + height);
        }

        /// <summary>
        /// Creates a Rect out of a standard Rectangle object.
        /// </summary>
        /// <param name="rect">A .Net/Wf Rectangle</param>
        /// <returns>A standard Rect</returns>
        public static Rect FromRectangle(N.Rectangle rect)
        {
            // Rectangle.Right and Bottom are already x+width and y+height, so this is the exact
            // inverse of the RECT property.
            return new Rect(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        #endregion
    }
}
