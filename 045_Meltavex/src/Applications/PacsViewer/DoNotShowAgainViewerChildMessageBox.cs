/*
 * Builds the dialog in code at a fixed 475 by 146 client size, with the image and message on top
 * and the check box and three buttons in a row below. Each button carries a DialogResult, so
 * clicking one closes a modal showing with Yes, No or Cancel. After that, DontShowAgain tells
 * whether the box was checked.
 */
using System.Drawing;
using System.Windows.Forms;

using Meltavex.Applications.PacsViewer.AppCore.Options;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// A Yes / No / Cancel question with an image and a "do not show again" box, shown as a viewer
	/// child window so that its size and place are kept in the given preferences.
	/// </summary>
	public class DoNotShowAgainViewerChildMessageBox : ViewerChildWindow
	{
		private readonly PictureBox _image = new PictureBox();
		private readonly Label _message = new Label();
		private readonly CheckBox _dontShowAgain = new CheckBox();
		private readonly Button _yesButton = new Button();
		private readonly Button _noButton = new Button();
		private readonly Button _cancelButton = new Button();

		public DoNotShowAgainViewerChildMessageBox(Form parent, IDialogPreferenceProvider prefProvider)
			: base(parent, prefProvider)
		{
			// Layout is suspended while bounds are set and controls added, then resumed without
			// forcing a layout pass.
			this.SuspendLayout();
			this.ClientSize = new Size(475, 146);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			// Manual placement opens the window at the Location set for it instead of a place
			// Windows picks.
			this.StartPosition = FormStartPosition.Manual;

			_image.SetBounds(12, 12, 48, 48);
			_message.SetBounds(72, 12, 391, 80);
			_dontShowAgain.SetBounds(12, 112, 200, 24);
			_dontShowAgain.Text = "Do not show again";
			// The buttons are 75 wide with 6 pixel gaps, so Cancel ends at 463, which leaves the
			// same 12 pixel margin as on the left of the 475 wide client area.
			_yesButton.SetBounds(226, 112, 75, 24);
			_yesButton.Text = "Yes";
			_yesButton.DialogResult = DialogResult.Yes;
			_noButton.SetBounds(307, 112, 75, 24);
			_noButton.Text = "No";
			_noButton.DialogResult = DialogResult.No;
			_cancelButton.SetBounds(388, 112, 75, 24);
			_cancelButton.Text = "Cancel";
			_cancelButton.DialogResult = DialogResult.Cancel;

			this.Controls.AddRange(new Control[] { _image, _message, _dontShowAgain, _yesButton, _noButton, _cancelButton });
			this.ResumeLayout(false);
		}

		public string Message
		{
			get { return _message.Text; }
			set { _message.Text = value; }
		}

		public Image DisplayImage
		{
			set { _image.Image = value; }
		}

		public PictureBoxSizeMode ImageSizeMode
		{
			set { _image.SizeMode = value; }
		}

		public bool DisplayDontShowAgain
		{
			// Hiding the box does not change its state; it starts unchecked and the user cannot
			// tick a hidden box, so DontShowAgain stays false.
			set { _dontShowAgain.Visible = value; }
		}

		public bool DontShowAgain
		{
			get { return _dontShowAgain.Checked; }
		}

		/// <summary>The Yes button.</summary>
		public Button Button1
		{
			get { return _yesButton; }
		}

		/// <summary>The Cancel button.</summary>
		public Button Button2
		{
			get { return _cancelButton; }
		}
	}
}
