/*
 * Borderless, topmost tool form that stays off the taskbar and does not take focus when shown. On
 * load it becomes a layered, click-through window drawn fully opaque.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Win32;

namespace Meltavex.PACS.Graphics
{
    public class SplashControl : Form
    {
        public SplashControl() {
            this.SetStyle(ControlStyles.UserPaint, false);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            ShowInTaskbar = false;
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            uint initialStyle = NativeMethods.GetWindowLong(Handle, NativeMethods.GWL_EXSTYLE);
            // OR-ing onto the current extended style keeps the existing bits; the transparent and
            // layered flags together let mouse input pass to the windows beneath.
            NativeMethods.SetWindowLong(Handle, NativeMethods.GWL_EXSTYLE, initialStyle | 0x20u /* WS_EX_TRANSPARENT */ | NativeMethods.WS_EX_LAYERED);
            // With LWA_ALPHA the colour key 0 is ignored, and alpha 255 means fully opaque.
            NativeMethods.SetLayeredWindowAttributes(Handle, 0, 255, NativeMethods.LWA_ALPHA);
        }

        protected override CreateParams CreateParams {
            get {
                var createParams = base.CreateParams;
                createParams.ExStyle |= 0x8; // WS_EX_TOPMOST -- keeps the window above non-topmost windows
                createParams.ExStyle |= (int)NativeMethods.WS_EX_TOOLWINDOW; // WS_EX_TOOLWINDOW -- As per Microsoft page: https://msdn.microsoft.com/en-us/library/windows/desktop/ms632620.aspx, this option should prevent displaying the window on the taskbar
                return createParams;
            }
        }

        protected override bool ShowWithoutActivation {
            get {
                return true;
            }
        }
    }
}
