/*
 * The form is laid out in code and listens to the burn service from construction until it closes,
 * so events the service raises before the form exists are not shown. Progress and completion can
 * arrive on a thread other than the form's. Both handlers therefore go through RunOnUI, which
 * posts the work to the form's thread and drops it once the form is disposed. Cancelling only
 * sends a request, and the form itself closes when the service reports completion.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Shows the running patient CD/DVD burn's status text with a button that asks the burn to
    /// cancel; it closes itself when the burn completes.
    /// </summary>
    public class BurnCDDVDRequestCancelForm : Form
    {
        private readonly BurnCDDVD _burnService;
        private readonly Label _messageLabel = new Label();
        private readonly Label _statusLabel = new Label();
        private readonly Button _cancelButton = new Button();

        public BurnCDDVDRequestCancelForm(string caption, string message, BurnCDDVD burnService)
        {
            _burnService = burnService;

            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 120);

            _messageLabel.Text = message;
            _messageLabel.Location = new Point(12, 12);
            _messageLabel.Size = new Size(356, 36);
            _statusLabel.Location = new Point(12, 52);
            _statusLabel.Size = new Size(356, 20);
            _cancelButton.Text = "Cancel";
            _cancelButton.Location = new Point(293, 82);
            _cancelButton.Size = new Size(75, 25);
            _cancelButton.Click += OnCancelClick;
            Controls.AddRange(new Control[] { _messageLabel, _statusLabel, _cancelButton });
            // Escape performs this button's click, so it takes the same cancel path as a mouse
            // click.
            CancelButton = _cancelButton;

            _burnService.ProgressChanged += OnBurnProgressChanged;
            _burnService.Completed += OnBurnCompleted;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Unsubscribing stops the service from calling into a closed form and from keeping it
            // referenced through its event lists.
            _burnService.ProgressChanged -= OnBurnProgressChanged;
            _burnService.Completed -= OnBurnCompleted;
            base.OnFormClosed(e);
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            // The button is disabled first so that a second click cannot send another request. The
            // form stays open until the service reports completion.
            _cancelButton.Enabled = false;
            _burnService.CancelAsync();
        }

        private void OnBurnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Progress arguments of any other type carry no status text and are ignored.
            BurnCDDVDProgressChangedEventArgs burnProgress = e as BurnCDDVDProgressChangedEventArgs;
            if (burnProgress != null)
            {
                RunOnUI(() => _statusLabel.Text = burnProgress.StatusText);
            }
        }

        private void OnBurnCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The form closes on every completion, whether the burn finished, failed or was
            // cancelled, since the arguments are not inspected.
            RunOnUI(Close);
        }

        private void RunOnUI(Action action)
        {
            // Work that arrives after the form is disposed is dropped, because invoking on a
            // disposed control would throw.
            if (IsDisposed)
                return;
            if (InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }
    }
}
