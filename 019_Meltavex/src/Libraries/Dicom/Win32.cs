using System;
using System.Runtime.InteropServices;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// The native GDI calls that <see cref="GdiDicomImageView"/> draws through: a logical palette,
    /// a DIB section selected into a memory DC, and a BitBlt to the screen DC.
    /// </summary>
    internal static class Win32
    {
        /// <summary>
        /// Raster operation codes for BitBlt.
        /// </summary>
        public enum TernaryRasterOperations : uint
        {
            /// <summary>Copies the source rectangle directly to the destination.</summary>
            SRCCOPY = 0x00CC0020
        }

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreatePalette(IntPtr lplgpl);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectPalette(IntPtr hdc, IntPtr hpal, bool bForceBackground);

        [DllImport("gdi32.dll")]
        public static extern uint RealizePalette(IntPtr hdc);

        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern IntPtr CreateDIBSection(IntPtr hdc, IntPtr pbmi, uint iUsage,
            ref IntPtr ppvBits, IntPtr hSection, uint dwOffset);

        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern bool BitBlt(IntPtr hdc, int nXDest, int nYDest, int nWidth, int nHeight,
            IntPtr hdcSrc, int nXSrc, int nYSrc, TernaryRasterOperations dwRop);
    }
}
