/*
 * Polls a wait handle supplied by the caller every 100 milliseconds from a WinForms timer while
 * the dialog is up, and closes the dialog with OK once the handle is signalled. The form only
 * reads the handle and never disposes it.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Modal status message shown while an asynchronous call runs. It closes itself with
    /// DialogResult.OK as soon as the call's wait handle is signalled.
    /// </summary>
    public class AsyncStatusForm : System.Windows.Forms.Form
    {
        private readonly WaitHandle waitHandle;
        protected System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.Timer pollTimer;
        private System.ComponentModel.IContainer components = null;


        public AsyncStatusForm(string caption, string message, WaitHandle waitHandle)
        {
            this.waitHandle = waitHandle;
            InitializeComponent();

            this.Text = caption;
            this.messageLabel.Text = message;
        }


        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Polling starts only once the form is on screen, so the first check happens after the
            // dialog has been displayed.
            this.pollTimer.Start();
        }


        private void pollTimer_Tick(object sender, EventArgs e)
        {
            // A zero timeout makes this a non-blocking test, so the UI thread never stalls
            // waiting. The timer is stopped before closing so that no further tick runs.
            if (this.waitHandle.WaitOne(0, false))
            {
                this.pollTimer.Stop();
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.messageLabel = new System.Windows.Forms.Label();
            this.pollTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new Point(12, 12);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new Size(296, 40);
            this.messageLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // pollTimer
            // 
            this.pollTimer.Interval = 100;
            this.pollTimer.Tick += new EventHandler(this.pollTimer_Tick);
            // 
            // AsyncStatusForm
            // 
            this.ClientSize = new Size(320, 64);
            this.ControlBox = false;
            this.Controls.Add(this.messageLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AsyncStatusForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);

        }
    }
}
