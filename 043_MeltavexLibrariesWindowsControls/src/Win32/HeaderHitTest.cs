namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Hit test result flags of a header control.
    /// </summary>
    public class HeaderHitTest
    {
        /// <summary>
        /// OnDivOpen is reported on the divider of a zero-width column.
        /// </summary>
        public static readonly int OnDivider = 0x0004;
        public static readonly int OnDivOpen = 0x0008;
    }
}
