using System;
using System.Globalization;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Asks for the true length in millimetres of the line just drawn and whether the whole
	/// series is calibrated with it.
	/// </summary>
	public partial class CalibrationDialog : Form
	{
		public CalibrationDialog()
		{
			InitializeComponent();
			okButton.Click += OnOk;
		}

		public float MM { get; private set; }

		public bool ApplyToSeries
		{
			get { return applyToSeriesCheck.Checked; }
		}

		private void OnOk(object sender, EventArgs e)
		{
			float mm;
			if (!float.TryParse(lengthBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out mm) || mm <= 0)
			{
				MessageBox.Show(this, Strings.CalibrationDialog0001, Text);
				lengthBox.Focus();
				return;
			}
			MM = mm;
			DialogResult = DialogResult.OK;
		}
	}
}
