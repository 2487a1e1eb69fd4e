using System;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Form that hides itself once the mouse has left it, while HideEnabled is set and CanHide
    /// allows it. Each time it is shown it moves onto the screen under the mouse pointer.
    /// </summary>
    public class HideOnMouseLeaveDialog : System.Windows.Forms.Form
    {
        private bool hideEnabled = true;
        private readonly Timer mouseTimer;


        public HideOnMouseLeaveDialog()
        {
            this.mouseTimer = new Timer();
            this.mouseTimer.Interval = 250;
            this.mouseTimer.Tick += new EventHandler(this.mouseTimer_Tick);
        }


        /// <summary>
        /// When false the form stays up wherever the mouse goes.
        /// </summary>
        public bool HideEnabled
        {
            get
            {
                return this.hideEnabled;
            }
            set
            {
                this.hideEnabled = value;
            }
        }


        /// <summary>
        /// Asked before each automatic hide; derived forms block it while they are busy.
        /// </summary>
        protected virtual bool CanHide
        {
            get
            {
                return Control.MouseButtons == MouseButtons.None;
            }
        }


        /// <summary>
        /// Hides the form after the mouse has left it.
        /// </summary>
        protected virtual void AutoHide()
        {
            this.Hide();
        }


        /// <summary>
        /// Moves the form onto the working area of the given screen, keeping its place relative to
        /// the screen it is on now.
        /// </summary>
        protected virtual void SetLocationOnScreen(Screen screen)
        {
            Rectangle from = Screen.FromControl(this).WorkingArea;
            Rectangle to = screen.WorkingArea;
            if (from == to)
            {
                return;
            }
            int x = to.Left + (this.Left - from.Left);
            int y = to.Top + (this.Top - from.Top);
            x = Math.Max(to.Left, Math.Min(x, to.Right - this.Width));
            y = Math.Max(to.Top, Math.Min(y, to.Bottom - this.Height));
            this.Location = new Point(x, y);
        }


        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (this.Visible)
            {
                this.SetLocationOnScreen(Screen.FromPoint(Control.MousePosition));
                this.mouseTimer.Start();
            }
            else
            {
                this.mouseTimer.Stop();
            }
        }


        private void mouseTimer_Tick(object sender, EventArgs e)
        {
            if (this.hideEnabled && this.Visible && !this.Bounds.Contains(Control.MousePosition) && this.CanHide)
            {
                this.AutoHide();
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.mouseTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
