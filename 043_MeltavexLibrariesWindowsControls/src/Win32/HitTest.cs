/*
 * WM_NCHITTEST result codes that tell Windows which part of a window lies under the cursor; a
 * window procedure returns one of them, for example Caption for a client area that should drag the
 * window.
 */
namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Results of the WM_NCHITTEST message.
    /// </summary>
    public class HitTest
    {
        public static readonly int Error        = -2;
        /// <summary>
        /// Transparent (-1) passes the mouse on to a window beneath in the same thread.
        /// </summary>
        public static readonly int Transparent  = -1;
        public static readonly int NoWhere      = 0;
        public static readonly int Client       = 1;
        public static readonly int Caption      = 2;
        public static readonly int SysMenu      = 3;
        public static readonly int GrowBox      = 4;
        /// <summary>
        /// Alias of GrowBox (4).
        /// </summary>
        public static readonly int Size         = GrowBox;
        public static readonly int Menu         = 5;
        public static readonly int HScroll      = 6;
        public static readonly int VScroll      = 7;
        public static readonly int MinButton    = 8;
        public static readonly int MaxButton    = 9;
        /// <summary>
        /// Left (10) through BottomRight (17) are the sizing borders, bounded by SizeFirst and
        /// SizeLast, so a range check finds any border.
        /// </summary>
        public static readonly int Left         = 10;
        public static readonly int Right        = 11;
        public static readonly int Top          = 12;
        public static readonly int TopLeft      = 13;
        public static readonly int TopRight     = 14;
        public static readonly int Bottom       = 15;
        public static readonly int BottomLeft   = 16;
        public static readonly int BottomRight  = 17;
        public static readonly int Border       = 18;
        /// <summary>
        /// Reduce and Zoom alias the minimize (8) and maximize (9) button codes.
        /// </summary>
        public static readonly int Reduce       = MinButton;
        public static readonly int Zoom         = MaxButton;
        public static readonly int SizeFirst    = Left;
        public static readonly int SizeLast     = BottomRight;
        public static readonly int Object       = 19;
        public static readonly int Close        = 20;
        public static readonly int Help         = 21;
    }
}
