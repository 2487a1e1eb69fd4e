using System.Drawing;
using System.Windows.Forms;

using Meltavex.PACS.Data;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer.Controllers
{
	/// <summary>
	/// Tells the user that the archive refused a study status change because another user's
	/// change came first, with the status the study has now.
	/// </summary>
	public class CollaborationErrorDialog : Form
	{
		public CollaborationErrorDialog(DataSource dataSource, StudyStatusUpdateRejectedException exception)
		{
			var message = new Label();
			var okButton = new Button();

			this.SuspendLayout();
			this.Text = Strings.CollaborationErrorDialog0001;
			this.ClientSize = new Size(400, 130);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;

			message.SetBounds(12, 12, 376, 74);
			message.Text = string.Format("{0}\r\n{1}: {2}", exception.Message,
				dataSource != null ? dataSource.SourceName : string.Empty, exception.CurrentStatus);
			okButton.SetBounds(313, 96, 75, 24);
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			this.AcceptButton = okButton;
			this.CancelButton = okButton;

			this.Controls.AddRange(new Control[] { message, okButton });
			this.ResumeLayout(false);
		}
	}
}
