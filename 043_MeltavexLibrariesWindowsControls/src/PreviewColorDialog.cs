/*
 * Extends the standard color dialog so a ColorChanged event reports colors while the dialog is
 * still open. HookProc stores the dialog handle on WM_INITDIALOG and subclasses the COMBOBOX_COLOR
 * control with the nested PreviewWindow. Each WM_PAINT that control receives calls back through
 * IColorChangeNotify, which reads the three number fields with getColor. It raises ColorChanged
 * only when the color differs from previousColor. WM_DESTROY releases the subclass and clears the
 * handle, so getColor only works between those two messages.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace Meltavex.Libraries.WindowsControls
{
    public class PreviewColorDialog : ColorDialog, IColorChangeNotify
    {
        #region Construction

        /// <summary>
        /// Both options are switched on so the custom-color section with the numeric fields that
        /// getColor reads is shown from the start.
        /// </summary>
        public PreviewColorDialog()
        {
            AllowFullOpen = true;
            FullOpen = true;
        }
        #endregion

        #region Fields and Properties
        const int WM_INITDIALOG = 0x0110;
        const int COLOR_RED = 706;
        const int COLOR_GREEN = 707;
        const int COLOR_BLUE = 708;
        const int COMBOBOX_COLOR = 709;
        const int CMB1 = 712;
        const int WM_COMMAND = 0x0111;
        const int WM_DESTROY = 0x0002;
        const int CMB3 = 719;
        /// <summary>
        /// Handle of the running dialog, passed to GetDlgItemInt by getColor; set on WM_INITDIALOG
        /// and zeroed on WM_DESTROY.
        /// </summary>
        IntPtr dialogHwnd;
        [Description("Occurs when user chooses color in open ColorDialog.")]
        public event EventHandler<ColorChangedEventArgs> ColorChanged;
        PreviewWindow previewWindow;
        Color previousColor;
        bool hasCommandArrived;
        bool useCancelEvent;
        /// <summary>
        /// Cleared when RunDialog starts and when CustomColors is assigned; set by HookProc when
        /// CMB1 sends a WM_COMMAND with notification code zero.
        /// </summary>
        bool shouldSerializeCustomColors;

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [DllImport("User32.dll")]
        private static extern uint GetDlgItemInt(IntPtr dialog, int item, IntPtr pointer, bool signed);

        #region CustomColors
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Color[] CustomColors
        {
            get
            {
                // Each Win32 integer uses the 0x00BBGGRR layout, so
                // ColorTranslator.FromWin32(0x0000FF) gives red 255; a null base array stays null.
                return (base.CustomColors == null) ?
                    null :
                    Array.ConvertAll(base.CustomColors,
                        delegate(int rgb) { return ColorTranslator.FromWin32(rgb); });
            }
            set
            {
                shouldSerializeCustomColors = false;
                // A null value makes Array.ConvertAll throw ArgumentNullException.
                base.CustomColors = Array.ConvertAll(value,
                    delegate(Color color) { return ColorTranslator.ToWin32(color); });
            }

        }

        [Browsable(false)]
        [DefaultValue(false)]
        public bool ShouldSerializeCustomColors
        {
            get { return shouldSerializeCustomColors; }
            set { shouldSerializeCustomColors = value; }
        }
        #endregion

        [DefaultValue(false)]
        [Description("If user cancels, reset client to initial color by single ColorChanged event.")]
        public bool UseCancelEvent
        {
            get { return useCancelEvent; }
            set { useCancelEvent = value;  }
        }
        #endregion

        #region Methods
        #region Overrides
        /// <summary>
        /// Only the setters are overridden; reading either property still uses the base getter.
        /// </summary>
        public override bool AllowFullOpen
        {
            set { base.AllowFullOpen = value; }
        }
        public override bool FullOpen
        {
            set { base.FullOpen = value; }
        }

        #region RunDialog()
        protected override bool RunDialog(IntPtr hwndOwner)
        {
            //Default value for shouldSerializeCustomColors
            //is now false. This is because we are doing the resetting "silently"
            shouldSerializeCustomColors = false;
            // Seeding previousColor with the starting color means the first preview paint raises
            // ColorChanged only if the fields show something different.
            previousColor = this.Color;
            bool dialogHasBeenCanceled = base.RunDialog(hwndOwner);
            // On a false result ColorDialog leaves Color at its starting value, so with
            // UseCancelEvent set, one event hands that value back to subscribers.
            if (useCancelEvent && !dialogHasBeenCanceled && ColorChanged != null)
            {
                ColorChanged(this, new ColorChangedEventArgs(this.Color));
            }
            return dialogHasBeenCanceled;
        } 
        #endregion

        #region HookProc()
        protected override IntPtr HookProc(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
        {
            switch (msg)
            {
                case WM_INITDIALOG:
                    dialogHwnd = hWnd;
                    // Subclassing this control makes each of its repaints run ColorChangeNotify.
                    IntPtr previewComboBox = GetDlgItem(hWnd, COMBOBOX_COLOR);
                    previewWindow = new PreviewWindow(this);
                    previewWindow.AssignHandle(previewComboBox);
                    // Passing 0 (SW_HIDE) hides the CMB3 control.
                    ShowWindow(GetDlgItem(hWnd, CMB3), 0);
                    break;
                case WM_COMMAND:
                    // WM_COMMAND packs the control id in the low word and the notification code in
                    // the high word. For example, wparam 0x000002C8 gives LOWORD 712 (CMB1) and
                    // HIWORD 0, which sets the flag.
                    Int32 parts = wparam.ToInt32();
                    if ((LOWORD(parts) == CMB1) && (HIWORD(parts) == 0))
                    {
                        shouldSerializeCustomColors = true;
                    }
                    break;
                case WM_DESTROY:
                    // The subclass is released before the window goes away, and the cleared handle
                    // marks that no dialog is open.
                    previewWindow.ReleaseHandle();
                    dialogHwnd = IntPtr.Zero;
                    break;
            }
            // Every message still reaches the base hook, so ColorDialog's own handling is kept.
            return base.HookProc(hWnd, msg, wparam, lparam);
        }
        #endregion
        #endregion

        #region  Preview Window
        private class PreviewWindow : NativeWindow
        {
            private IColorChangeNotify dyn;

            public PreviewWindow(IColorChangeNotify dialog)
            {
                dyn = dialog;
            }

            [SuppressMessage("Microsoft.Design", "CA1504:ReviewMisleadingFieldNames")]
            protected override void WndProc(ref Message m)
            {
                // The base handler runs first, so the control has painted before the owner reads
                // the fields.
                base.WndProc(ref m);
                const Int32 WM_PAINT = 0x000f;
                if (m.Msg == WM_PAINT)
                {
                    dyn.ColorChangeNotify();
                }
            }
        }
        #endregion

        #region Helpers
        protected static Int32 LOWORD(Int32 dword)
        {
            return dword & 0x0000FFFF;
        }
        protected static Int32 HIWORD(Int32 dword)
        {
            return (dword >> 0x00000010) & 0x0000FFFF;
        }
        protected Color getColor()
        {
            // GetDlgItemInt returns 0 for an empty or non-numeric field, and Color.FromArgb needs
            // each component within 0 to 255.
            uint current_red = GetDlgItemInt(dialogHwnd, COLOR_RED, IntPtr.Zero, false);
            int current_green = (int)GetDlgItemInt(dialogHwnd, COLOR_GREEN, IntPtr.Zero, false);
            int current_blue = (int)GetDlgItemInt(dialogHwnd, COLOR_BLUE, IntPtr.Zero, false);
            Color current_color = Color.FromArgb((int)current_red, current_green, current_blue);
            return current_color; 
        }
        #endregion

        #region " IColorChangeNotify members"

        void IColorChangeNotify.ColorChangeNotify()
        {
            Color newColor = getColor();
            // Repaints with an unchanged color raise nothing, and previousColor moves on even when
            // no handler is attached.
            if (newColor != previousColor)
            {
                if (ColorChanged != null)
                {
                    ColorChanged(this, new ColorChangedEventArgs(newColor));
                }
                previousColor = newColor;
            }
        }

        #endregion

        #region Native methods
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [DllImport("User32.dll")]
        private static extern IntPtr GetDlgItem(IntPtr dialog, int item);

        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        #endregion
        #endregion
    }

    /// <summary>
    /// Carries the color reported by ColorChanged, read from the dialog fields or, on the cancel
    /// path, taken from the dialog's Color.
    /// </summary>
    public class ColorChangedEventArgs : EventArgs
    {
        Color currentColor;
        public ColorChangedEventArgs(Color currentColor)
        {
            this.currentColor = currentColor;
        }
        public Color CurrentColor
        {
            get { return currentColor; }
        }
    }
}
