namespace Meltavex.Applications.PacsViewer
{
	partial class PrintWizard
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel choosePage;
		private System.Windows.Forms.RadioButton paperRadio;
		private System.Windows.Forms.RadioButton dicomRadio;
		private System.Windows.Forms.Panel optionsPage;
		private System.Windows.Forms.Panel optionsPanel;
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.Button cancelButton;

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
			this.choosePage = new System.Windows.Forms.Panel();
			this.paperRadio = new System.Windows.Forms.RadioButton();
			this.dicomRadio = new System.Windows.Forms.RadioButton();
			this.optionsPage = new System.Windows.Forms.Panel();
			this.optionsPanel = new System.Windows.Forms.Panel();
			this.nextButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.choosePage.SuspendLayout();
			this.optionsPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// choosePage
			// 
			this.choosePage.Controls.Add(this.paperRadio);
			this.choosePage.Controls.Add(this.dicomRadio);
			this.choosePage.Location = new System.Drawing.Point(0, 0);
			this.choosePage.Name = "choosePage";
			this.choosePage.Size = new System.Drawing.Size(484, 345);
			// 
			// paperRadio
			// 
			this.paperRadio.Checked = true;
			this.paperRadio.Location = new System.Drawing.Point(24, 24);
			this.paperRadio.Name = "paperRadio";
			this.paperRadio.Size = new System.Drawing.Size(300, 24);
			this.paperRadio.Text = "Paper";
			// 
			// dicomRadio
			// 
			this.dicomRadio.Location = new System.Drawing.Point(24, 56);
			this.dicomRadio.Name = "dicomRadio";
			this.dicomRadio.Size = new System.Drawing.Size(300, 24);
			this.dicomRadio.Text = "DICOM film";
			// 
			// optionsPage
			// 
			this.optionsPage.Controls.Add(this.optionsPanel);
			this.optionsPage.Location = new System.Drawing.Point(0, 0);
			this.optionsPage.Name = "optionsPage";
			this.optionsPage.Size = new System.Drawing.Size(484, 345);
			this.optionsPage.Visible = false;
			// 
			// optionsPanel
			// 
			this.optionsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.optionsPanel.Name = "optionsPanel";
			// 
			// nextButton
			// 
			this.nextButton.Location = new System.Drawing.Point(316, 352);
			this.nextButton.Name = "nextButton";
			this.nextButton.Size = new System.Drawing.Size(75, 25);
			this.nextButton.Text = "Next";
			this.nextButton.Click += new System.EventHandler(this.OnNextClick);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(397, 352);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 25);
			this.cancelButton.Text = "Cancel";
			// 
			// PrintWizard
			// 
			this.AcceptButton = this.nextButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(484, 385);
			this.Controls.Add(this.choosePage);
			this.Controls.Add(this.optionsPage);
			this.Controls.Add(this.nextButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Name = "PrintWizard";
			this.Text = "Print";
			this.choosePage.ResumeLayout(false);
			this.optionsPage.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

	}
}
