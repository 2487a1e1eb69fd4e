using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Shows the window/level information of an image.
	/// </summary>
	public partial class WinLevelStats : Form
	{
		public WinLevelStats()
		{
			InitializeComponent();
			closeButton.Click += (s, e) => Close();
		}

		public void SetText(string text)
		{
			infoBox.Text = text;
		}
	}
}
