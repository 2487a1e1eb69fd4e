using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using Meltavex.Libraries;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// The ContextMenuStrip displays a menu when you, the user, right-click an object. 
    /// It will not dispose, this class will dispose.
    /// </summary>
    public class DisposingContextMenuStrip : ContextMenuStrip
    {
        private DateTime _disposeWaitStarted;
        private double _timeToWaitMs = 1000;

        /// <summary>
        /// Does not require a container to own it, but owning one should
        /// </summary>
        /// <param name="container"></param>
        public DisposingContextMenuStrip(IContainer container)
            : base(container)
        {

        }

        /// <summary>
        /// Will not dispose by default, this class will dispose.
        /// </summary>
        public DisposingContextMenuStrip()
            : base()
        {
        }

        /// <summary>
        /// Disposal waits for an idle pass more than _timeToWaitMs (1000 ms) after the close. Each
        /// close adds one Idle handler, and each pass that times out removes one.
        /// </summary>
        protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
        {
            base.OnClosed(e);
            _disposeWaitStarted = DateTime.Now;
            Application.Idle += new EventHandler(Application_Idle);
        }

        void Application_Idle(object sender, EventArgs e)
        {
            if ((DateTime.Now - _disposeWaitStarted).TotalMilliseconds > _timeToWaitMs)
            {
                // The static Idle event holds this strip, so unsubscribing is what lets it go.
                Application.Idle -= new EventHandler(Application_Idle);

                // The strip may already have been disposed by its container or by an earlier pass.
                if (!this.IsDisposed)
                {
                    this.Visible = false;
                    this.Dispose();
                }
            }
        }

        public void ShowMenu(Point mouseLoc)
        {
            // An empty menu is never shown.
            if (this.Items.Count > 0)
            {
                try
                {
                    this.Show(mouseLoc);
                }
                catch (System.ComponentModel.Win32Exception e)
                {
                    throw (e);
                }
            }
        }
    }
}
