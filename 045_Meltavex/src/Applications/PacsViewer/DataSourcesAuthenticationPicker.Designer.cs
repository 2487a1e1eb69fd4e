namespace Meltavex.Applications.PacsViewer
{
	partial class DataSourcesAuthenticationPicker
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
			this.labelInfo = new System.Windows.Forms.Label();
			this.sourceList = new System.Windows.Forms.ListBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(12, 12);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(360, 13);
			this.labelInfo.Text = "Choose the data source to log in to:";
			// 
			// sourceList
			// 
			this.sourceList.Location = new System.Drawing.Point(12, 32);
			this.sourceList.Name = "sourceList";
			this.sourceList.Size = new System.Drawing.Size(360, 160);
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(216, 200);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.Text = "OK";
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(297, 200);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// 
			// DataSourcesAuthenticationPicker
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(384, 235);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.sourceList);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Name = "DataSourcesAuthenticationPicker";
			this.Text = "Login Method";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.ListBox sourceList;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
	}
}
