/*
 * Common-control notification codes, computed as unsigned offsets below First.
 */
namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Common control notification codes.
    /// </summary>
    public class NotificationMessage
    {
        public static readonly uint First       = 0;
        /// <summary>
        /// First - 5 wraps as uint to 0xFFFFFFFB, the code for NM_RCLICK (-5).
        /// </summary>
        public static readonly uint RClick      = First - 5;
        public static readonly uint CustomDraw  = First - 12;
    }
}
