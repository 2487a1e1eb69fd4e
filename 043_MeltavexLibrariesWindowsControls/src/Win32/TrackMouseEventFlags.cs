namespace Meltavex.Libraries.WindowsControls.Win32
{
    public class TrackMouseEventFlags
    {
        /// <summary>
        /// Cancel combines with Hover or Leave to stop just those notifications. HoverDefault asks
        /// the system to use its default hover time.
        /// </summary>
        public static readonly uint Cancel = 0x80000000;    // Stops all hover and/or leave notifications
        public static readonly uint Hover = 0x00000001;     // Receives WM_MOUSEHOVER when cursor hovers over the specified form
        public static readonly uint Leave = 0x00000002;     // Receives WM_MOUSELEAVE when cursor leaves the specified form
        public static readonly uint NonClient = 0x00000010; // Receives nonclient versions of the previous messages
        public static readonly uint Query = 0x40000000;     // Returns current timings but does not change anything
        public static readonly uint HoverDefault = 0xFFFFFFFF;
    }
}
