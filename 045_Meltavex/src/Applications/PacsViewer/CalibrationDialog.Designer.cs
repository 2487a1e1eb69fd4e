namespace Meltavex.Applications.PacsViewer
{
	partial class CalibrationDialog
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
			this.labelLength = new System.Windows.Forms.Label();
			this.lengthBox = new System.Windows.Forms.TextBox();
			this.applyToSeriesCheck = new System.Windows.Forms.CheckBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelLength
			// 
			this.labelLength.AutoSize = true;
			this.labelLength.Location = new System.Drawing.Point(12, 15);
			this.labelLength.Name = "labelLength";
			this.labelLength.Size = new System.Drawing.Size(140, 13);
			this.labelLength.Text = "Length of the line (mm):";
			// 
			// lengthBox
			// 
			this.lengthBox.Location = new System.Drawing.Point(158, 12);
			this.lengthBox.Name = "lengthBox";
			this.lengthBox.Size = new System.Drawing.Size(100, 20);
			// 
			// applyToSeriesCheck
			// 
			this.applyToSeriesCheck.Location = new System.Drawing.Point(12, 45);
			this.applyToSeriesCheck.Name = "applyToSeriesCheck";
			this.applyToSeriesCheck.Size = new System.Drawing.Size(250, 17);
			this.applyToSeriesCheck.Text = "Apply to the whole series";
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(216, 75);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.Text = "OK";
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(297, 75);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// 
			// CalibrationDialog
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(384, 110);
			this.Controls.Add(this.labelLength);
			this.Controls.Add(this.lengthBox);
			this.Controls.Add(this.applyToSeriesCheck);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Name = "CalibrationDialog";
			this.Text = "Calibration";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label labelLength;
		private System.Windows.Forms.TextBox lengthBox;
		private System.Windows.Forms.CheckBox applyToSeriesCheck;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
	}
}
