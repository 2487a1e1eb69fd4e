namespace Meltavex.Applications.PacsViewer
{
	partial class PrintWizard
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// PrintWizard
			// 
			this.ClientSize = new System.Drawing.Size(484, 385);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Name = "PrintWizard";
			this.Text = "Print";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

	}
}
