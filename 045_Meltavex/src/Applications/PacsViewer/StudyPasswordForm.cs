/*
 * Dialog that collects a study password and expiry; the caller may preset Expiration, shows it,
 * then reads Password and Expiration after an OK result.
 */
using System;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Asks for the access password of a study and when it expires.
	/// </summary>
	public partial class StudyPasswordForm : Form
	{
		public StudyPasswordForm(string studyDisplayName)
		{
			InitializeComponent();
			studyLabel.Text = studyDisplayName;
			okButton.Click += OnOk;
		}

		public string Password
		{
			get { return passwordBox.Text; }
		}

		public DateTime Expiration
		{
			get { return expirationPicker.Value; }
			set { expirationPicker.Value = value; }
		}

		/// <summary>
		/// OK closes the dialog only by setting DialogResult here; an empty password shows a
		/// message and keeps it open.
		/// </summary>
		private void OnOk(object sender, EventArgs e)
		{
			if (passwordBox.Text.Length == 0)
			{
				MessageBox.Show(this, Strings.StudyPasswordForm0001, Text);
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
