using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Asks the named user for a password.
	/// </summary>
	public partial class QueryPasswordForm : Form
	{
		public QueryPasswordForm(string userName)
		{
			InitializeComponent();
			userLabel.Text = userName;
		}

		public string Password
		{
			get { return passwordBox.Text; }
		}
	}
}
