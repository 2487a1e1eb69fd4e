using System;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Pop-up form that turns see-through (InactiveOpacity) while the mouse is away from it and
    /// opaque while the mouse is over it. Once StartMouseTimer has been called, a Timeout closes it
    /// after that many milliseconds with the mouse away from it, counted from when Timeout was
    /// last set. With FadeOnClose it fades out before closing.
    /// </summary>
    public class NotificationForm : System.Windows.Forms.Form
    {
        private const int TICK = 100;
        private double inactiveOpacity = 1.0;
        private bool fadeOnClose;
        private int timeout;
        private int remaining;
        private bool fading;
        private bool counting;
        private readonly Timer mouseTimer;


        public NotificationForm()
        {
            this.mouseTimer = new Timer();
            this.mouseTimer.Interval = TICK;
            this.mouseTimer.Tick += new EventHandler(this.mouseTimer_Tick);
        }


        public double InactiveOpacity
        {
            get
            {
                return this.inactiveOpacity;
            }
            set
            {
                this.inactiveOpacity = value;
            }
        }


        public bool FadeOnClose
        {
            get
            {
                return this.fadeOnClose;
            }
            set
            {
                this.fadeOnClose = value;
            }
        }


        /// <summary>
        /// Milliseconds until the form closes by itself; 0 keeps it open. Setting it restarts the
        /// count.
        /// </summary>
        public int Timeout
        {
            get
            {
                return this.timeout;
            }
            set
            {
                this.timeout = value;
                this.remaining = value;
            }
        }


        protected void StartMouseTimer()
        {
            this.counting = true;
            this.mouseTimer.Start();
        }


        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (this.Visible)
            {
                this.mouseTimer.Start();
            }
            else
            {
                this.mouseTimer.Stop();
            }
        }


        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            if (!e.Cancel && this.fadeOnClose && !this.fading && this.Visible
                && (e.CloseReason == CloseReason.UserClosing || e.CloseReason == CloseReason.None))
            {
                e.Cancel = true;
                this.fading = true;
                this.mouseTimer.Start();
            }
        }


        private void mouseTimer_Tick(object sender, EventArgs e)
        {
            if (this.fading)
            {
                if (this.Opacity > 0.1)
                {
                    this.Opacity -= 0.1;
                }
                else
                {
                    this.mouseTimer.Stop();
                    this.Close();
                }
                return;
            }
            if (!this.Visible)
            {
                return;
            }

            bool over = this.Bounds.Contains(Control.MousePosition);
            this.Opacity = over ? 1.0 : this.inactiveOpacity;
            if (this.counting && this.timeout > 0 && !over)
            {
                this.remaining -= TICK;
                if (this.remaining <= 0)
                {
                    this.timeout = 0;
                    this.Close();
                }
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
