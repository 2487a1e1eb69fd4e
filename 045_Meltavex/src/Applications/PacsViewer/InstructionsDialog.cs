using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Shows the viewer's short instructions, modeless.
	/// </summary>
	public partial class InstructionsDialog : Form
	{
		public InstructionsDialog()
		{
			InitializeComponent();
			textBox.Text = Strings.InstructionsDialogText;
			closeButton.Click += (s, e) => Close();
		}
	}
}
