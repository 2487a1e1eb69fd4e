using System;
using System.Runtime.InteropServices;

namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Field order matches the native TRACKMOUSEEVENT. cbSize must hold the size of the structure
    /// and dwFlags the TrackMouseEventFlags values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TrackMouseEventStruct
    {
        public uint cbSize;
        public uint dwFlags;
        public IntPtr hwndTrack;
        public uint dwHoverTime;
    }
}
