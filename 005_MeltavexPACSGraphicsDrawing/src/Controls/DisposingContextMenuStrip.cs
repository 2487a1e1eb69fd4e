/*
 * Shows a context menu that disposes itself once it has closed. OnClosed records the close time
 * and hooks Application.Idle. After more than the delay has passed, the next idle pass unhooks the
 * handler, hides the menu and disposes it, so an instance can only be shown until that happens.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    class DisposingContextMenuStrip : ContextMenuStrip
    {
        public DisposingContextMenuStrip(IContainer container)
            : base(container)
        {

        }
        public DisposingContextMenuStrip()
            : base()
        {

        }

        private DateTime _closedTime;
        /// <summary>
        /// Delay in milliseconds. Disposal waits for the first idle pass after it, so it can come
        /// later than one second while the message loop is busy.
        /// </summary>
        private double _msDelay = 1000;
        protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
        {
            base.OnClosed(e);
            this._closedTime = DateTime.Now;                 
            Application.Idle += Application_Idle;            
        }

        void Application_Idle(object sender, EventArgs e)
        {
            if ((DateTime.Now - this._closedTime).TotalMilliseconds > this._msDelay)
            {
                // Unhook first, because Application.Idle is static and would otherwise keep
                // calling this handler on a disposed menu.
                Application.Idle -= Application_Idle;
                if (!this.IsDisposed)
                {
                    this.Visible = false;
                    this.Dispose(); // Dispose of the menu instance
                }
            }
        }


        internal void ShowMenu(System.Drawing.Point mouseLoc)
        {
            // A menu with no items is never shown.
            if (this.Items.Count > 0)
            {
                try
                {
                    this.Show(mouseLoc);
                }
                catch (Win32Exception e)
                {
                    throw e;
                }
            }
        }

    }
}
