/*
 * Static helpers modelled on the Win32 macros for packing and unpacking color bytes and message
 * parameters. The word extractors return signed 16-bit values, so negative coordinates and wheel
 * deltas keep their sign.
 */
using System;




namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class Macros
    {
        public static byte GetRValue(uint color)
        {
            return (byte)color;
        }

        public static byte GetGValue(uint color)
        {
            // The cast to UInt16 keeps bits 0 to 15, and the shift leaves bits 8 to 15: 0x563412
            // gives 0x34.
            return (byte)((UInt16)color >> 8);
        }

        public static byte GetBValue(uint color)
        {
            return (byte)((uint)color >> 16);
        }

        public static int LOWWORD(System.IntPtr param)
        {
            int shortParam = 0;
            // Both branches mask the low 16 bits, and the cast to short sign-extends them, so
            // 0xFFFF yields -1.
            if (IntPtr.Size == 8)
            { shortParam = (short)(param.ToInt64() & 0x0FFFF); }
            else
            { shortParam = (short)(param.ToInt32() & 0x0FFFF); }
            return shortParam;
        }

        public static int HIWORD(System.IntPtr param)
        {
            int shortParam = 0;
            // Bits 16 to 31 are taken as a signed value. An lParam of 0x00C80064 gives x = 100 and
            // y = 200.
            if (IntPtr.Size == 8)
            { shortParam = (short)((param.ToInt64() & 0xFFFF0000) >> 16); }
            else
            { shortParam = (short)((param.ToInt32() & 0xFFFF0000) >> 16); }
            return shortParam;
        }

        public static int GET_X_LPARAM(IntPtr lParam) { return LOWWORD(lParam); }
        public static int GET_Y_LPARAM(IntPtr lParam) { return HIWORD(lParam); }


        /// <summary>
        /// A signed high word, so 0xFF88 gives -120.
        /// </summary>
        public static int GET_WHEEL_DELTA_WPARAM(IntPtr wParam) { return unchecked((short)HIWORD(wParam)); }
        public static MK GET_KEYSTATE_WPARAM(IntPtr wParam) { return (MK)LOWWORD(wParam); }
        public static XBUTTON GET_XBUTTON_WPARAM(IntPtr wParam) { return (XBUTTON)HIWORD(wParam); }

        public static IntPtr MAKELONG(uint low, uint high)
        {
            return new IntPtr(unchecked((int)(short)(low | (high << 16))));

        }

        public static IntPtr MAKELPARAM(uint low, uint high) { return MAKELONG(low, high); }
        public static IntPtr MAKEWPARAM(uint low, uint high) { return MAKELONG(low, high); }


        public static uint RGB(int r, int g, int b)
        {
            // Each component is cut to one byte before packing, red lowest. RGB(0x12, 0x34, 0x56)
            // gives 0x563412, and a component of 300 becomes 44.
            return ((uint)(Byte)(r) | ((uint)(Byte)(g) << 8) | ((uint)(Byte)(b) << 16));
        }

        private Macros() { }

    }
}
