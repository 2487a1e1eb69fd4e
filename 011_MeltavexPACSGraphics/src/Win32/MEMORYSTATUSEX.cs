/*
 * Mirrors the native memory status record field for field. dwMemoryLoad is a percentage, the other
 * counts are 64-bit byte totals, and dwLength must be set before the call.
 */
using System.Runtime.InteropServices;

namespace Meltavex.PACS.Graphics.Win32
{
    /// <summary>
    /// The kernel32 MEMORYSTATUSEX record that GlobalMemoryStatusEx fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MEMORYSTATUSEX
    {
        public uint dwLength;
        public uint dwMemoryLoad;
        public ulong ullTotalPhys;
        public ulong ullAvailPhys;
        public ulong ullTotalPageFile;
        public ulong ullAvailPageFile;
        public ulong ullTotalVirtual;
        public ulong ullAvailVirtual;
        public ulong ullAvailExtendedVirtual;
    }
}
