namespace Meltavex.Applications.PacsViewer
{
	partial class ImageComputationDialog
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
			this.labelName = new System.Windows.Forms.Label();
			this.seriesNameBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.AutoSize = true;
			this.labelName.Location = new System.Drawing.Point(12, 15);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(100, 13);
			this.labelName.Text = "New series name:";
			// 
			// seriesNameBox
			// 
			this.seriesNameBox.Location = new System.Drawing.Point(118, 12);
			this.seriesNameBox.Name = "seriesNameBox";
			this.seriesNameBox.Size = new System.Drawing.Size(254, 20);
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(216, 50);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.Text = "Subtract";
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(297, 50);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// 
			// ImageComputationDialog
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(384, 85);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.seriesNameBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Name = "ImageComputationDialog";
			this.Text = "Advanced Analysis";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox seriesNameBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
	}
}
