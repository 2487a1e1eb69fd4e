using System;

namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Message parameters passed to a WH_CALLWNDPROC hook procedure.
    /// </summary>
    public struct CwpStruct
    {
        /// <summary>
        /// Natively, the order is lParam, wParam, message, hwnd, so this struct can be read from a
        /// WH_CALLWNDPROC lParam.
        /// </summary>
        public IntPtr lParam;
        public IntPtr wParam;
        public uint message;
        public IntPtr hWnd;
    }
}
