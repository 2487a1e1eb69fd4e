using System;

namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Class Macros - Represents commonly used C++ Macros defined in Winapi.
    /// </summary>
    public class Macros
    {
        #region Macros - Constructor

        private Macros()
        {
        }

        #endregion


        #region Macros - GetRValue, GetGValue, GetBValue

        /// <summary>
        /// A COLORREF stores red in the low byte, green in the next byte and blue in the third. For
        /// example, 0x00332211 gives R=0x11, G=0x22, B=0x33.
        /// </summary>
        public static byte GetRValue(UInt32 color)
        {
            return (byte)(color);
        }

        public static byte GetGValue(UInt32 color)
        {
            // The short cast followed by a shift sign-extends, but the final byte cast keeps only
            // bits 8 to 15, so green is still correct.
            return (byte)(((short)(color)) >> 8);
        }

        public static byte GetBValue(UInt32 color)
        {
            return (byte)((color) >> 16 & 0xFF);
        }
        #endregion


        #region Macros - LOWORD, HIWORD

        /// <summary>
        /// The result is sign-extended through short, so 0xFFFF becomes -1. This is what lets
        /// negative mouse coordinates on multi-monitor layouts survive.
        /// </summary>
        public static int LOWWORD(IntPtr param)
        {
            int returnVal = 0;

            if (IntPtr.Size == 8)
            {
                returnVal = (short)(param.ToInt64() & 0xffff);

            }
            else // http://winapi.freetechsecrets.com/win32/WIN32LOWORD.htm
            {
                returnVal = (short)(param.ToInt32() & 0xffff);
            }

            return returnVal;
        }

        public static int HIWORD(IntPtr param)
        {
            int returnVal = 0;

            if (IntPtr.Size == 8)
            {
                // Only the low 32 bits are examined even on 64-bit. For example, 0x0050FFF6 gives
                // HIWORD = 80 and LOWORD = -10.
                returnVal = (short)((param.ToInt64() & 0xFFFF0000) >> 16);
            }
            else // http://winapi.freetechsecrets.com/win32/WIN32LOWORD.htm
            {
                returnVal = (short)((param.ToInt32() & 0xFFFF0000) >> 16);
            }

            return returnVal;
        }
        #endregion


        #region Macros - GET_XXX_LPARAM

        /// <summary>
        /// Retrieves the x-coordinate from the lparam of a message regarding a mouse event that has occurred with respect to the client area coordinates
        /// </summary>
        /// <param name="lParam">LPARAM from a Windows message</param>
        /// <returns>The parsed from the message.</returns>
        public static int GET_X_LPARAM(IntPtr lParam)
        {
            return LOWWORD(lParam);
        }

        /// <summary>
        /// Retrieves the y-coordinate from the lparam of a message regarding a mouse event that has occurred with respect to the client area coordinates
        /// </summary>
        /// <param name="lParam">LPARAM from a Windows message</param>
        /// <returns>The parsed from the message.</returns>
        public static int GET_Y_LPARAM(IntPtr lParam)
        {
            return HIWORD(lParam);
        }

        #endregion


        #region Macros - GET_XXX_WPARAM

        /// <summary>
        /// Retrieves the wheel delta from a mouse scroll message. 
        /// If positive, the wheel us rotated away from the user
        /// If negative the wheel is rotated towards the user.
        /// </summary>
        /// <param name="wParam">WPARAM from a Windows message</param>
        /// <returns>The parsed from the message.</returns>
        public static int GET_WHEEL_DELTA_WPARAM(IntPtr wParam)
        {
            // A positive delta means the wheel moved away from the user. One notch is 120, so a
            // delta of 240 means two notches.
            return (short)HIWORD(wParam); // short cast is needed.  scroll up in multiples of 120, scroll down in multiples of -120
        }

        /// <summary>
        /// Gets the state of various keys associated with a mouse message.
        /// Can be one or more of the MK_XXX constants defined in member MKF
        /// </summary>
        /// <param name="wParam">WPARAM from a Windows message</param>
        /// <returns>The parsed from the message. Will be one or more of the MK_XXX constants defined in member MKF</returns>
        public static MK GET_KEYSTATE_WPARAM(IntPtr wParam)
        {
            return (MK)LOWWORD(wParam);
        }

        /// <summary>
        /// Gets the X button associated with a mouse message.
        /// </summary>
        /// <param name="wParam">WPARAM from a Windows message</param>
        /// <returns>The X button parsed from the message.</returns>
        public static XBUTTON GET_XBUTTON_WPARAM(IntPtr wParam)
        {
            return (XBUTTON)HIWORD(wParam);
        }

        #endregion


        #region Macros - MAKE(LONG/LPARAM/WPARAM)

        /// <summary>
        /// Each half is truncated to 16 bits before combining. For example, MAKELONG(1, 2) =
        /// 0x00020001. A high part of 0x8000 or more produces a negative value on 32-bit.
        /// </summary>
        public static IntPtr MAKELONG(uint low, uint high)
        {
            return new IntPtr(((ushort)low) | ((ushort)high << 16));
        }

        public static IntPtr MAKELPARAM(uint low, uint high)
        {
            return MAKELONG(low, high);
        }

        public static IntPtr MAKEWPARAM(uint low, uint high)
        {
            return MAKELONG(low, high);
        }

        #endregion


        #region Macros - RGB

        /// <summary>
        /// Each channel is truncated to a byte, so 256 becomes 0. RGB(255, 0, 0) = 0x000000FF,
        /// because red sits in the low byte.
        /// </summary>
        public static UInt32 RGB(int r, int g, int b)
        {
            return ((byte)(r) | ((uint)((byte)(g)) << 8) | ((uint)((byte)(b)) << 16));
        }
        #endregion


        #region Macros - Window messages

        // Message and system-command numbers from WinUser.h.
        public const int WM_MOUSEACTIVATE = 0x0021;
        public const int WM_NCHITTEST = 0x0084;
        public const int WM_NCLBUTTONDOWN = 0x00A1;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_CLOSE = 0xF060;
        #endregion
    }
}
