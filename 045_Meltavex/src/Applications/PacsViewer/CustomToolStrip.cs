using System;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls.Win32;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// In WinXP and Windows2003 the default mouse activate message is MA_ACTIVATE so the buttons will
    /// act as one user would expect.  In win2000, the default is MA_NOACTIVATE.  If the MA_NOACTIVATE message is used,
    /// for the first click, the toolbar buttons during this first click are left in a pushbutton state.  Since
    /// they are actions and not checked/unchecked states, they should return directly to their non-pushed state.
    /// ToolStrips are derived from Control.  ToolStrips set the default mouse activation 
    /// code by overriding the defValue in this member: protected override int DefaultMouseActivation.
    /// To fix them to the desired behavior, we override WndProc and set the mouse activate event if we get
    /// the message.
    /// </summary>
    public class CustomToolStrip : ToolStrip
    {
        private const uint MouseActivateMessage = 0x21;

        public event EventHandler ToolStripMouseActivate;

        #region Constructors

        public CustomToolStrip() : base() { }
        public CustomToolStrip(ToolStripItem[] items) : base(items) { }

        #endregion

        #region Event Handling

        protected override void WndProc(ref Message m)
        {
            try
            {
                uint iMsg = (uint)m.Msg;
                // WM_MOUSEACTIVATE is answered here with Activate so the first click on an
                // inactive window both activates it and reaches the button, instead of leaving the
                // button pushed.
                if (iMsg == MouseActivateMessage)
                {
                    m.Result = (IntPtr)MouseActivate.Activate;

                    // Call the control-level event handler...
                    this.OnMouseActivate();
                }
                else
                {
                    // Only messages other than mouse-activate go to the base handler; sending this
                    // one on as well would let ToolStrip apply its own activation result.
                    base.WndProc(ref m);
                }
            }
            catch (Exception ex)
            {
                // Any exception in message handling is logged and swallowed, so a render failure
                // never propagates out of the window procedure.
                Meltavex.Instrumentation.Logging.Default.Warning("A toolstrip render issue occurred but the error was handled", ex);
            }
        }

        private void OnMouseActivate()
        {
            // Declare a temporary copy of the event...
            EventHandler handler = ToolStripMouseActivate;

            // See if any event handlers are registered...
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion
    }
}
