using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// The print dialog whose pages (print option controls) read the job being set up.
	/// </summary>
	public partial class PrintWizard : Form
	{
		public PrintWizard()
		{
			InitializeComponent();
		}

		public PrintJob PrintJob { get; set; }
	}
}
