/*
 * Extends the standard font dialog so a FontChanged event reports font and color choices while the
 * dialog is open. On WM_INITDIALOG, HookProc subclasses the GROUPBOX control. Each time that
 * control gets the message held in PreviewWindow's local WM_PAINT constant, PreviewWindow sends
 * BM_CLICK to CMB2 and moves focus to item WS_SHOW. When OnApply runs, it passes the dialog's
 * current Font and Color to OnFontChanged, which raises FontChanged only for values that differ
 * from the last ones reported. RunDialog seeds those values and puts the starting font and color
 * back when the base call returns false.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace Meltavex.Libraries.WindowsControls
{
    public class PreviewFontDialog : FontDialog
    {
        #region Construction
        public PreviewFontDialog()
        {
            ShowApply = false;
        }
        #endregion

        #region Fields and Propeties
        //To enable Apply button and preview
        const Int32 CMB2 = 1026;
        const Int32 WM_INITDIALOG = 0x0110;
        const int WM_DESTROY = 0x0002;
        const Int32 BM_CLICK = 0x00F5;
        /// <summary>
        /// Used only as a dialog item id: the target of PreviewWindow's SetFocus call.
        /// </summary>
        const Int32 WS_SHOW = 0x0001;
        const Int32 GROUPBOX = 1092;
        PreviewWindow previewWindow;
        [Description("Occurs when user chooses font in open FontDialog.")]
        public event EventHandler<FontChangedEventArgs> FontChanged;
        /// <summary>
        /// Last font and color handed to FontChanged; seeded in RunDialog and updated by
        /// OnFontChanged.
        /// </summary>
        Font previousFont;
        Color previousColor;
        bool useCancelEvent;
        #endregion

        [DefaultValue(false)]
        [Description("If user cancels, reset client to initial font by single FontChanged event.")]
        public bool UseCancelEvent
        {
            get { return useCancelEvent; }
            set { useCancelEvent = value;  }
        }
        #region RunDialog()
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames",
            MessageId = "System.Int32")]
        //Font Dialog box. Creating hooks for window messages.
        protected override Boolean RunDialog(IntPtr hwndOwner)
        {
            // The starting values are also kept in locals because previousFont and previousColor
            // move on with each report.
            Font originalFont = this.Font;
            Color originalColor = this.Color;
            previousFont = originalFont;
            previousColor = originalColor;
            bool dialogHasBeenCanceled = base.RunDialog(hwndOwner);
            // A false result means the choice was not accepted; earlier Apply reports can have
            // changed Font and Color, so both are restored.
            if (!dialogHasBeenCanceled)
            {
                //Reset selected values to that of 
                //hosting context.
                this.Font = originalFont;
                this.Color = originalColor;
                if (useCancelEvent)
                {
                    // Because OnFontChanged compares against the last reported values, this reset
                    // event fires only if some preview reported a different font or color.
                    OnFontChanged(originalFont, originalColor);
                }
            }
            return dialogHasBeenCanceled;
        }
        #endregion
        #region HookProc()
        protected override IntPtr HookProc(IntPtr hWnd, Int32 msg, IntPtr wparam, IntPtr lparam)
        {
            switch (msg)
            {
                case WM_INITDIALOG:
                    // From here until WM_DESTROY, the GROUPBOX control's messages pass through
                    // PreviewWindow.
                    IntPtr previewWnd = GetDlgItem(hWnd, GROUPBOX);
                    previewWindow = new PreviewWindow();
                    previewWindow.AssignHandle(previewWnd);
                    break;
                case WM_DESTROY:
                    previewWindow.ReleaseHandle();
                    break;
            }
            // Every message still reaches the base hook, which keeps FontDialog's own handling.
            return base.HookProc(hWnd, msg, wparam, lparam);
        }
        #endregion

        #region  OnApply(), OnFontChanged()

        protected override void  OnApply(EventArgs e)
        {
            base.OnApply(e);
            OnFontChanged(this.Font, this.Color);
        }
        protected virtual void OnFontChanged(Font font, Color color)
        {
            // Returning early also skips updating previousFont and previousColor, so later
            // comparisons use the last values actually reported; font must not be null.
            if (FontChanged == null)
            {
                return;
            }
            Boolean fontHasChanged = false, colorHasChanged = false;
            if (!font.Equals(previousFont))
            {
                fontHasChanged = true;
                previousFont = font;
            }
            if (color != previousColor)
            {
                colorHasChanged = true;
                previousColor = color;
            }
            // Example: previous Arial 10 pt red, new Arial 10 pt blue gives fontHasChanged false
            // and colorHasChanged true, and one event carries both values.
            if (fontHasChanged || colorHasChanged)
            {
                FontChanged(this, new FontChangedEventArgs(font, color,
                    fontHasChanged, colorHasChanged));
            }
        }
        #endregion

        #region  Preview Window
        /// <summary>
        /// Subclass of the GROUPBOX control whose message handler drives the preview; it keeps no
        /// state of its own.
        /// </summary>
        private class PreviewWindow : NativeWindow
        {
            [SuppressMessage("Microsoft.Design", "CA1504:ReviewMisleadingFieldNames")]
            protected override void WndProc(ref Message m)
            {
                // The base handler runs first, so the control finishes its own processing before
                // the click is sent.
                base.WndProc(ref m);
                const Int32 WM_PAINT = 0x000d;
                if (m.Msg == WM_PAINT)
                {
                    // Press the Apply button so the current selection is reported,
                    // then give the focus back to the OK button
                    SendMessage(GetDlgItem(GetParent(m.HWnd), CMB2),
                        BM_CLICK, 0, 0);
                    // GetParent of the subclassed control gives the dialog, and that dialog's item
                    // WS_SHOW receives focus after the click.
                    SetFocus(GetDlgItem(GetParent(m.HWnd), WS_SHOW));
                }

            }
        }
        #endregion

        #region Native methods
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        [DllImport("User32.dll")]
        static extern Int32 SendMessage(IntPtr hWnd, Int32 msg,
            Int32 wparam, Int32 lparam);

        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        [DllImport("user32.dll")]
        static extern IntPtr GetDlgItem(IntPtr hDlg, Int32 nIDDlgItem);

        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        [DllImport("user32.dll")]
        static extern IntPtr SetFocus(IntPtr hWndFocus);

        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        [DllImport("user32.dll")]
        static extern IntPtr GetParent(IntPtr hWnd);
        #endregion
    }
    /// <summary>
    /// Reports the font and color, with flags telling which differs from the previous report; both
    /// flags can be true.
    /// </summary>
    public class FontChangedEventArgs : EventArgs
    {
        Font font;
        Color color;
        bool fontHasChanged;
        bool colorHasChanged;

        public FontChangedEventArgs(Font font, Color color, bool fontHasChanged,
                                bool colorHasChanged)
        {
            this.font = font;
            this.color = color;
            this.fontHasChanged = fontHasChanged;
            this.colorHasChanged = colorHasChanged;
        }
        public Font Font
        {
            get { return font; }
        }
        public Color Color
        {
            get { return color; }
        }
        public Boolean FontHasChanged
        {
            get { return fontHasChanged; }
        }
        public Boolean ColorHasChanged
        {
            get { return colorHasChanged; }
        }

    }
}
