/*
 * Mirrors the ANSI DISPLAY_DEVICE layout so EnumDisplayDevices can fill it in place. The strings
 * must keep their 32 and 128 character widths, and cb must hold the struct size before the call.
 */
using System.Runtime.InteropServices;

namespace Meltavex.PACS.Graphics.Win32
{
    /// <summary>
    /// The user32 DISPLAY_DEVICE record that EnumDisplayDevices fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DISPLAY_DEVICE
    {
        public int cb;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceString;
        public DisplayDeviceStateFlags StateFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceKey;
    }
}
