namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Notification codes sent by a header control.
    /// </summary>
    public class HeaderNotification
    {
        /// <summary>
        /// Notification codes are negative and reach NMHDR.code as a uint, so cast before
        /// comparing.
        /// </summary>
        public static readonly int EndDrag          = -311;
        public static readonly int DividerDblClick  = -325;
        public static readonly int BeginTrack       = -326;
    }
}
