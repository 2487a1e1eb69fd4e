using System;

namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Several keys can be down at once, so test for a key with HasFlag or a bit mask.
    /// </summary>
    [Flags]
    public enum MK : int
    {
        LBUTTON = 0x0001,       // Left mouse button is down
        RBUTTON = 0x0002,       // Right mouse button is down
        SHIFT = 0x0004,         // SHIFT key is down
        CONTROL = 0x0008,       // CTRL key is down
        MBUTTON = 0x0010,       // Middle mouse button is down
        XBUTTON1 = 0x0020,      // The first X mouse button is down (typically side / "Back" button)
        XBUTTON2 = 0x0040       // The second X mouse button is down (typically extra / "Forward" button)
    }
}
