/*
 * Declares user32 and kernel32 entry points for reading window messages, listing display devices
 * and their modes, and changing a window's extended style and layered alpha. Further entry points
 * query monitor and memory information and check whether the process runs under WOW64. The
 * constants are the index, style bits and flag that the window-style and layered-window calls
 * take. Only GetMemoryStatusEx wraps its native call; callers invoke every other import directly.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltavex.PACS.Graphics.Win32
{
    /// <summary>
    /// The user32 and kernel32 calls the hardware inventory, the splash window and the DirectX 9
    /// back end's screen lookup make.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// GWL_EXSTYLE selects the extended style word. WS_EX_LAYERED has to be set through
        /// SetWindowLong before SetLayeredWindowAttributes has any effect, and LWA_ALPHA makes that
        /// call use its bAlpha argument.
        /// </summary>
        public const int GWL_EXSTYLE = -20;
        public const uint WS_EX_LAYERED = 0x00080000;
        public const uint WS_EX_TOOLWINDOW = 0x00000080;
        public const uint LWA_ALPHA = 0x00000002;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public ushort dmSpecVersion;
            public ushort dmDriverVersion;
            public ushort dmSize;
            public ushort dmDriverExtra;
            public uint dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public uint dmDisplayOrientation;
            public uint dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public ushort dmLogPixels;
            public uint dmBitsPerPel;
            public uint dmPelsWidth;
            public uint dmPelsHeight;
            public uint dmDisplayFlags;
            public uint dmDisplayFrequency;
            public uint dmICMMethod;
            public uint dmICMIntent;
            public uint dmMediaType;
            public uint dmDitherType;
            public uint dmReserved1;
            public uint dmReserved2;
            public uint dmPanningWidth;
            public uint dmPanningHeight;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PeekMessage(out NativeMessage message, IntPtr handle, uint filterMin, uint filterMax, uint flags);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        [DllImport("user32.dll")]
        public static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern uint SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        [DllImport("user32.dll")]
        public static extern bool SetLayeredWindowAttributes(IntPtr hwnd, uint crKey, byte bAlpha, uint dwFlags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool IsWow64Process(IntPtr hProcess, out bool wow64Process);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);

        /// <summary>
        /// Fills a MEMORYSTATUSEX with its length set, as GlobalMemoryStatusEx requires.
        /// </summary>
        public static MEMORYSTATUSEX GetMemoryStatusEx()
        {
            var status = new MEMORYSTATUSEX();
            // GlobalMemoryStatusEx requires dwLength to equal the struct size.
            status.dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
            // The boolean result of the call is discarded, so callers get the struct as the call
            // left it.
            GlobalMemoryStatusEx(ref status);
            return status;
        }
    }
}
