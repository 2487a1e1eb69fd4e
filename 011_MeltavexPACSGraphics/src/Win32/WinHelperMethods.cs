using System;

namespace Meltavex.PACS.Graphics.Win32
{
    /// <summary>
    /// Static helpers only. The private constructor stops instances from being created.
    /// </summary>
    public class WinHelperMethods
    {
        private WinHelperMethods()
        {
        }

        /// <summary>
        /// Handles 32/64 bit systems
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static int LOWWORD(IntPtr param)
        {
            int retval = 0;
            // On 64-bit the IntPtr is cast through long, because a cast to int would overflow on
            // values outside 32 bits.
            if (System.IntPtr.Size == 8)
            {
                // The cast to short sign-extends the word. Negative screen coordinates on monitors
                // left of the primary come back negative, so 0xFFFF gives -1.
                retval = (short)((long)param & 0xffff);
            }
            else
            {
                retval = (short)((int)param & 0xffff);
            }
            return retval;
        }

        /// <summary>
        /// Handles 32/64 bit systems
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static int HIWORD(IntPtr param)
        {
            int retval = 0;
            if (System.IntPtr.Size == 8)
            {
                // The same sign extension is applied to the high word. For example, 0xFFFE0010
                // gives y = -2.
                retval = (short)(((long)param & 0xffff0000) >> 16);
            }
            else
            {
                retval = (short)(((int)param & 0xffff0000) >> 16);
            }
            return retval;
        }

        /// <summary>
        /// lParam contains x and y in 0xWORDHIGH WORDLOW
        /// </summary>
        /// <param name="lParam"></param>
        /// <returns></returns>
        public static int GET_X_LPARAM(IntPtr lParam)
        {
            return LOWWORD(lParam);
        }

        /// <summary>
        /// lParam contains x and y in 0xWORDHIGH WORDLOW
        /// </summary>
        /// <param name="lParam"></param>
        /// <returns></returns>
        public static int GET_Y_LPARAM(IntPtr lParam)
        {
            return HIWORD(lParam);
        }
    }
}
