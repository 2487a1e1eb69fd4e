/*
 * Shows a borderless, always-on-top notice with rounded corners that closes once a shared
 * ManualResetEvent is signaled. The caller owns the event, and setting it from any thread ends the
 * form. A positive display timeout makes the form set the event itself when its timer fires.
 * OnLoad starts a background wait on the event, and the wait's completion marks the result OK and
 * queues Close on the UI thread.
 */
namespace Meltavex.Common.Multimedia
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    public class NotifyForm : Form
    {
        private int _displayTimeout;
        private System.Windows.Forms.Timer _timer;
        private ManualResetEvent _waitHandle;
        private IAsyncResult _waitResult;
        private string _labelText;
        private IContainer components;
        private System.Windows.Forms.Label _textLabel;

        [DllImport("Gdi32.dll")]
        private static extern IntPtr CreateRoundRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect, int nWidthEllipse, int nHeightEllipse);
        /// <summary>
        /// A timeout of 0 leaves the timer stopped, so the form stays open until the event is set
        /// elsewhere.
        /// </summary>
        public NotifyForm(ManualResetEvent resetEvent) : this(resetEvent, 0)
        {
        }
        public NotifyForm(ManualResetEvent resetEvent, int displayTimeout)
        {
            this._waitHandle = resetEvent;
            this._displayTimeout = displayTimeout;
            this.InitializeComponent();
            // The region is built from the size the resources applied, and the extra pixel on each
            // side keeps the right and bottom edges inside the rounded clip.
            base.Region = Region.FromHrgn(CreateRoundRectRgn(0, 0, this.Width + 1, this.Height + 1, 20, 20));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void HandleInitialForm(object sender, EventArgs e)
        {
            this._timer.Stop();
            // Signaling the shared event is what closes the form, and stopping the timer first
            // prevents a second tick.
            this._waitHandle.Set();
        }

        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(NotifyForm));
            this._textLabel = new Label();
            base.SuspendLayout();
            this._textLabel.BackColor = SystemColors.Info;
            manager.ApplyResources(this._textLabel, "_textLabel");
            this._textLabel.Name = "_textLabel";
            manager.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Info;
            base.Controls.Add(this._textLabel);
            base.FormBorderStyle = FormBorderStyle.None;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "NotifyForm";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.SizeGripStyle = SizeGripStyle.Hide;
            base.TopMost = true;
            base.ResumeLayout(false);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            base.Focus();
            base.BringToFront();
            base.TopMost = true;
            this._timer = new System.Windows.Forms.Timer();
            // Interval must be positive, so a timeout of 0 still gets 1 ms, but the timer only
            // starts below for positive values.
            this._timer.Interval = Math.Max(1, this._displayTimeout);
            this._timer.Tick += new EventHandler(this.HandleInitialForm);
            if (this._displayTimeout > 0)
            {
                this._timer.Start();
            }
            this._waitResult = new MethodInvoker(this.OnWait).BeginInvoke(new AsyncCallback(this.OnWaitComplete), null);
        }

        private void OnWait()
        {
            this._waitHandle.WaitOne();
        }

        private void OnWaitComplete(IAsyncResult result)
        {
            if (this._timer != null)
            {
                this._timer.Stop();
            }
            base.DialogResult = DialogResult.OK;
            // This callback runs off the UI thread, so Close is queued through the form's own
            // BeginInvoke.
            base.BeginInvoke(new MethodInvoker(base.Close));
        }

        public string LabelText
        {
            get
            {
                return this._labelText;
            }
            set
            {
                this._labelText = value;
                this._textLabel.Text = this._labelText;
            }
        }
    }
}
