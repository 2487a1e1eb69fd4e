/*
 * Wraps a raw native window handle as an IWin32Window for WinForms calls that need an owner
 * window.
 */
using System;
using System.Windows.Forms;

namespace Meltavex.PACS.Common
{
    public class WindowWrapper : IWin32Window
    {
        private IntPtr handle;

        public WindowWrapper(IntPtr handle)
        {
            this.handle = handle;
        }

        public IntPtr Handle
        {
            get
            {
                return handle;
            }
        }
    }
}
