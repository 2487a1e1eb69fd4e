using System;

namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// The idFrom field is pointer-sized in the native header, so a uint here matches only in
    /// 32-bit processes.
    /// </summary>
    public struct NmHdr
    {
        // Window handle to the control sending the message
        public IntPtr hWndFrom;

        // Identifier of the control sending the message.
        public uint idFrom;

        // Notification codes. For control-defined notification codes, the code is a nonzero value. For other notifications, the code is described in the following table:
        public uint code;
    }
}
