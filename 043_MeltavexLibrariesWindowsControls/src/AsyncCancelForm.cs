using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// AsyncStatusForm with a Cancel button: it returns DialogResult.OK when the call finishes and
    /// DialogResult.Cancel when the user gives up waiting. Cancelling does not stop the call.
    /// </summary>
    public class AsyncCancelForm : AsyncStatusForm
    {
        private System.Windows.Forms.Button cancelButton;


        public AsyncCancelForm(string caption, string message, WaitHandle waitHandle)
            : base(caption, message, waitHandle)
        {
            this.cancelButton = new System.Windows.Forms.Button();
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(122, 60);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.Controls.Add(this.cancelButton);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(320, 96);
        }
    }
}
