namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// The mouse window messages, as an enum so that a message number can be switched on.
    /// The numbers are those of WindowMessage.
    /// </summary>
    public enum WM : int
    {
        MOUSEMOVE = 0x0200,     // The mouse moved
        LBUTTONDOWN = 0x0201,   // Left mouse button pressed
        LBUTTONUP = 0x0202,     // Left mouse button released
        RBUTTONDOWN = 0x0204,   // Right mouse button pressed
        RBUTTONUP = 0x0205,     // Right mouse button released
        MBUTTONDOWN = 0x0207,   // Middle mouse button pressed
        MBUTTONUP = 0x0208,     // Middle mouse button released
        XBUTTONDOWN = 0x020B,   // An X mouse button pressed
        XBUTTONUP = 0x020C      // An X mouse button released
    }
}
