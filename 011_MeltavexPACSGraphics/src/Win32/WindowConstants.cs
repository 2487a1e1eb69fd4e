/*
 * Win32 constants kept as named values: window message ids, WM_SIZE and WM_SYSCOMMAND parameters,
 * virtual-key codes, ShowWindow commands, window style bits and GetWindowLong indices,
 * SetWindowPos flags, power and execution-state flags, and a MonitorFromWindow option.
 */
using System;

namespace Meltavex.PACS.Graphics.Win32
{
    public static class WindowConstants
    {
        #region window messages
        public const int WM_MOVE = 0x0003;
        public const int WM_SIZE = 0x0005;
        public const int WM_MOUSEMOVE = 0x0200;
        public const int WM_SIZING = 0x0214; // 532
        public const uint WM_NCLBUTTONDOWN = 0x00A1;
        public const uint WM_NCLBUTTONUP = 0x00A2;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int WM_ACTIVATEAPP = 0x001C;
        public const int WM_MOVING = 0x0216; //  534
        public const int WM_POWERBROADCAST = 0x0218; //536
        public const int WM_NCHITTEST = 0x0084;
        public const int WM_ERASEBKGND = 0x0014;
        public const int WM_PAINT = 0x000F;
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_KEYUP = 0x0101;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_RBUTTONUP = 0x0205;
        public const int WM_MOUSEWHEEL = 0x020A;


        /// <summary>
        /// Held as IntPtr so they compare directly with the wParam of a WM_SIZE message.
        /// </summary>
        public static readonly IntPtr SIZE_MINIMIZED = new IntPtr(0x0001);
        public static readonly IntPtr SIZE_MAXIMIZED = new IntPtr(0x0002);
        public static readonly IntPtr SIZE_RESTORED = new IntPtr(0x0000);

        /// <summary>
        /// Commands that arrive in the wParam of WM_SYSCOMMAND.
        /// </summary>
        public const int SC_SCREENSAVE = 0xF140;//61760
        public const int SC_MONITORPOWER = 0xF170;//61808

        public const int VK_LWIN = 0x5B;//91
        public const int VK_RWIN = 0x5C;//92

        public const int WPF_RESTORETOMAXIMIZED = 0x0002;
        public const int SW_RESTORE = 9;
        public const int SW_SHOWMINIMIZED = 2;
        public const int SW_MAXIMIZE = 3;
        public const int SW_SHOW = 5;
        public const int SW_MINIMIZE = 6;

        /// <summary>
        /// Negative indices passed to GetWindowLong or SetWindowLong to read or write the style and
        /// the extended style.
        /// </summary>
        public const int GWL_STYLE = -16;
        public const int GWL_EXSTYLE = -20;

        /// <summary>
        /// Typed as long so that values with the top bit of 32 set, such as WS_POPUP, stay
        /// positive; WS_MAXIMIZE is written in decimal and equals 0x01000000.
        /// </summary>
        public const long WS_MAXIMIZE = 16777216;
        public const long WS_MINIMIZE = 0x20000000L;
        public const long WS_POPUP = 0x80000000L;
        public const long WS_SYSMENU = 0x00080000L;

        public const long WS_EX_TOPMOST = 0x8L;

        /// <summary>
        /// Bits that are combined with OR in the flags of SetWindowPos.
        /// </summary>
        public const UInt32 SWP_NOSIZE = 0x0001;
        public const UInt32 SWP_NOMOVE = 0x0002;
        public const UInt32 SWP_NOZORDER = 0x0004;
        public const UInt32 SWP_NOREDRAW = 0x0008;

        /// <summary>
        /// Event codes that arrive in the wParam of WM_POWERBROADCAST.
        /// </summary>
        public static readonly IntPtr PBT_APMQUERYSUSPEND = new IntPtr(0x0000);
        public static readonly IntPtr PBT_APMRESUMESUSPEND = new IntPtr(0x0007);

        /// <summary>
        /// Flags for SetThreadExecutionState.
        /// </summary>
        public const uint ES_CONTINUOUS = 0x80000000;
        public const uint ES_DISPLAY_REQUIRED = 0x00000002;

        public const int MONITOR_DEFAULTTOPRIMARY = 0x00000001;
        #endregion
    }
}
