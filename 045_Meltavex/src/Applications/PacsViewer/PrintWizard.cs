using System;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// The print dialog whose pages (print option controls) read the job being set up: the first
	/// page chooses paper or DICOM film, Next makes that job for the active series' images and
	/// shows its options page, and Print copies the page's choices into the job.
	/// </summary>
	public partial class PrintWizard : Form
	{
		private readonly LightBox lightBox;
		private PrintOptionsControl options;

		public PrintWizard()
		{
			InitializeComponent();
		}

		public PrintWizard(LightBox lightBox) : this()
		{
			this.lightBox = lightBox;
		}

		public PrintJob PrintJob { get; set; }

		private void OnNextClick(object sender, EventArgs e)
		{
			if (options == null)
			{
				var dataSource = lightBox.ActiveStudy.Model.DocumentData.Datasource;
				PrintJob = dicomRadio.Checked ? (PrintJob)new DcmPrintJob(dataSource.UserName) : new PaperPrintJob(dataSource.UserName);
				PrintJob.ImagePrintQueue = new StudyFormImagePrintQueue(lightBox, StudyFormImagePrintQueue.SelectionOption.ALL_ACTIVE_SERIES, dataSource, false);
				options = dicomRadio.Checked ? (PrintOptionsControl)new DicomPrintOptionsControl() : new PaperPrintOptionsControl();
				options.Dock = DockStyle.Fill;
				options.NumImagesToPrint = PrintJob.ImagePrintQueue.ImageCount;
				optionsPanel.Controls.Add(options);
				choosePage.Visible = false;
				optionsPage.Visible = true;
				nextButton.Text = "Print";
			}
			else if (options.EnableNextButton)
			{
				options.UpdatePrintJob(PrintJob);
				DialogResult = DialogResult.OK;
			}
		}
	}
}
