using System;
using System.Drawing;
using System.Windows.Forms;

using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// The warning the workspace shows when images of more than one patient are visible. It
	/// says Strings.MultiplePatientsVisible unless DisplayText is set, and fades out and closes
	/// once the mouse has stayed away from it for the workspace's default warning time.
	/// </summary>
	public class MultiplePatientNotificationForm : NotificationForm
	{
		private const int WARNING_TIMEOUT = 3000;
		private Label label;

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public MultiplePatientNotificationForm()
		{
			this.InitializeComponent();
			this.InactiveOpacity = 0.5;
			this.FadeOnClose = true;
			this.label.Text = Strings.MultiplePatientsVisible;
		}

		/// <summary>
		/// The warning shown.
		/// </summary>
		public string DisplayText
		{
			get { return this.label.Text; }
			set { this.label.Text = value; }
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			this.Timeout = WARNING_TIMEOUT;
			this.StartMouseTimer();
		}

		private void InitializeComponent()
		{
			this.label = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label
			// 
			this.label.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.label.ForeColor = System.Drawing.Color.White;
			this.label.Name = "label";
			this.label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// MultiplePatientNotificationForm
			// 
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(400, 100);
			this.Controls.Add(this.label);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "MultiplePatientNotificationForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.ResumeLayout(false);

		}
	}
}
