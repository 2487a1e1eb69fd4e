/*
 * Header item format bits; the low two bits hold the alignment.
 */
using NativeLibs = Meltavex.Libraries.WindowsControls.Win32;

namespace Meltavex.Libraries.WindowsControls.Win32
{
    public enum HdFormat : int
    {
        Left            = 0x0000,
        Right           = 0x0001,
        Center          = 0x0002,
        /// <summary>
        /// Equals 0x0003 because Left is zero, so fmt &amp; JustifyMask gives 0, 1 or 2.
        /// </summary>
        JustifyMask     = (Left | Right | Center),
        RtlReading      = 0x0004,
        OwnerDraw       = 0x8000,
        String          = 0x4000,
        Bitmap          = 0x2000,
        BitmapOnRight   = 0x1000,
        Image           = 0x0800
    }
}
