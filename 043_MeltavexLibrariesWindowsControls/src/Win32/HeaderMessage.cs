namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Messages sent to a header control.
    /// </summary>
    public class HeaderMessage
    {
        /// <summary>
        /// Header messages are offsets from the header base of 0x1200, so HitTest is 0x1206.
        /// </summary>
        public static readonly uint HitTest = 0x1200 + 6;
    }
}
