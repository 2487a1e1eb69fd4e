using RectWs = Meltavex.Libraries.WindowsControls.Win32.Rect;

namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// For the WM_NCCALCSIZE message, the first rectangle must be replaced with the new client
    /// rectangle on return.
    /// </summary>
    public struct NcCalcSizeParams
    {
        // The new coordinates of a window that has been moved or resized, that is the proposed new window coordinates. This rectangle is in parent coordinates, if the window has the WS_CHILD style, or in screen coordinates, otherwise.
        public RectWs rectProposed;

        // The coordinates of the window before it was moved  This rectangle is in parent coordinates, if the window has the WS_CHILD style, or in screen coordinates, otherwise.
        public RectWs rectBeforeMove;

        // The coordinates of the window's client area before the window was moved
        public RectWs rectClientBeforeMove;

        // Pointer to a WINDOWPOS structure that contains the size and position values for the window. This structure is useful for determining the requested size of the window.
        public WindowPos lpPos;

    }
}
