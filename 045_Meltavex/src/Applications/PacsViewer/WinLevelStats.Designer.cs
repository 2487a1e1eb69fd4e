namespace Meltavex.Applications.PacsViewer
{
	partial class WinLevelStats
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
			this.infoBox = new System.Windows.Forms.TextBox();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// infoBox
			// 
			this.infoBox.Location = new System.Drawing.Point(12, 12);
			this.infoBox.Name = "infoBox";
			this.infoBox.Size = new System.Drawing.Size(360, 220);
			this.infoBox.Multiline = true;
			this.infoBox.ReadOnly = true;
			this.infoBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.infoBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			// 
			// closeButton
			// 
			this.closeButton.Location = new System.Drawing.Point(297, 240);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(75, 23);
			this.closeButton.Text = "Close";
			this.closeButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			// 
			// WinLevelStats
			// 
			this.ClientSize = new System.Drawing.Size(384, 275);
			this.Controls.Add(this.infoBox);
			this.Controls.Add(this.closeButton);
			this.Name = "WinLevelStats";
			this.Text = "Window/Level Information";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.TextBox infoBox;
		private System.Windows.Forms.Button closeButton;
	}
}
