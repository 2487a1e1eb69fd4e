using System;
using System.Runtime.InteropServices;

namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Field order matches the native PAINTSTRUCT that BeginPaint fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PaintStruct
    {
        public IntPtr hdc;
        public int fErase;
        public Rect rcPaint;
        public int fRestore;
        public int fIncUpdate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] rgbReserved;
    }
}
