namespace Meltavex.Applications.PacsViewer
{
	partial class StudyPasswordForm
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
			this.studyLabel = new System.Windows.Forms.Label();
			this.labelPassword = new System.Windows.Forms.Label();
			this.passwordBox = new System.Windows.Forms.TextBox();
			this.labelExpiration = new System.Windows.Forms.Label();
			this.expirationPicker = new System.Windows.Forms.DateTimePicker();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// studyLabel
			// 
			this.studyLabel.Location = new System.Drawing.Point(12, 12);
			this.studyLabel.Name = "studyLabel";
			this.studyLabel.Size = new System.Drawing.Size(360, 13);
			// 
			// labelPassword
			// 
			this.labelPassword.Location = new System.Drawing.Point(12, 40);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(90, 13);
			this.labelPassword.Text = "Password:";
			// 
			// passwordBox
			// 
			this.passwordBox.Location = new System.Drawing.Point(108, 37);
			this.passwordBox.Name = "passwordBox";
			this.passwordBox.Size = new System.Drawing.Size(264, 20);
			// 
			// labelExpiration
			// 
			this.labelExpiration.Location = new System.Drawing.Point(12, 70);
			this.labelExpiration.Name = "labelExpiration";
			this.labelExpiration.Size = new System.Drawing.Size(90, 13);
			this.labelExpiration.Text = "Expires:";
			// 
			// expirationPicker
			// 
			this.expirationPicker.Location = new System.Drawing.Point(108, 67);
			this.expirationPicker.Name = "expirationPicker";
			this.expirationPicker.Size = new System.Drawing.Size(264, 20);
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(216, 105);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.Text = "OK";
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(297, 105);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// 
			// StudyPasswordForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(384, 140);
			this.Controls.Add(this.studyLabel);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.passwordBox);
			this.Controls.Add(this.labelExpiration);
			this.Controls.Add(this.expirationPicker);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Name = "StudyPasswordForm";
			this.Text = "Study Password";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label studyLabel;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.TextBox passwordBox;
		private System.Windows.Forms.Label labelExpiration;
		private System.Windows.Forms.DateTimePicker expirationPicker;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
	}
}
