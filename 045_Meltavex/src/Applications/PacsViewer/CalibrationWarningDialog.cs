using System;
using System.Windows.Forms;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Warns before a calibration; the check box turns the warning off in the preferences.
	/// </summary>
	public partial class CalibrationWarningDialog : Form
	{
		public CalibrationWarningDialog()
		{
			InitializeComponent();
			okButton.Click += OnOk;
		}

		private void OnOk(object sender, EventArgs e)
		{
			if (dontShowCheck.Checked)
				App.Instance.Preferences.General.ShowCalibrationWarning = false;
		}
	}
}
