using System.Runtime.InteropServices;

namespace Meltavex.PACS.Graphics.Win32
{
    /// <summary>
    /// The user32 MONITORINFO record that GetMonitorInfo fills; cbSize must hold Length first.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MONITORINFO
    {
        public static readonly int Length = Marshal.SizeOf(typeof(MONITORINFO));

        public int cbSize;
        public RECT rcMonitor;
        public RECT rcWork;
        public uint dwFlags;
    }
}
