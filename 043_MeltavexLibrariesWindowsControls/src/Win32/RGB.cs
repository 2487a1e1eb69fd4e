namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Defines a 3-byte structure, used for defining RGBQUADs, a 4-byte structure used to specify an RGB color.
    /// https://msdn.microsoft.com/en-us/library/windows/desktop/dd162939(v=vs.85).aspx
    /// </summary>
    public struct RGB
    {
        /// <summary>
        /// The byte order is blue, green, red, which is the reverse of the COLORREF order used by
        /// Macros.RGB.
        /// </summary>
        public byte Blue;
        public byte Green;
        public byte Red;
    }
}
