/*
 * LVCFMT bits for the fmt field of LvColumn; alignment sits in the low two bits.
 */
namespace Meltavex.Libraries.WindowsControls.Win32
{
    public class ListViewColumnFormat
    {
        public static readonly int Left         = 0x0000;
        public static readonly int Right        = 0x0001;
        public static readonly int Center       = 0x0002;
        /// <summary>
        /// 0x0003 is Right | Center; Left is zero, so fmt &amp; 3 yields 0, 1 or 2.
        /// </summary>
        public static readonly int JustifyMask  = 0x0003;

        public static readonly int Image            = 0x0800;
        public static readonly int BitmapOnRight    = 0x1000;

        public static readonly int ColHasImages = 0x00008000;
    }
}
