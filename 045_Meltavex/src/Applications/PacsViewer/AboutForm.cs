using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Names the program, its version and the licensee.
	/// </summary>
	public partial class AboutForm : Form
	{
		public AboutForm(string licensee, Bitmap icon)
		{
			InitializeComponent();
			pictureBox.Image = icon;
			productLabel.Text = Application.ProductName;
			versionLabel.Text = Application.ProductVersion;
			licenseLabel.Text = licensee;
		}
	}
}
