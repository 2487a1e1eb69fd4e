namespace Meltavex.Applications.PacsViewer
{
	partial class UtilizationForm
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
			this.infoLabel = new System.Windows.Forms.Label();
			this.labelPosition = new System.Windows.Forms.Label();
			this.positionCombo = new System.Windows.Forms.ComboBox();
			this.labelComment = new System.Windows.Forms.Label();
			this.commentBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// infoLabel
			// 
			this.infoLabel.Location = new System.Drawing.Point(12, 12);
			this.infoLabel.Name = "infoLabel";
			this.infoLabel.Size = new System.Drawing.Size(460, 60);
			// 
			// labelPosition
			// 
			this.labelPosition.Location = new System.Drawing.Point(12, 80);
			this.labelPosition.Name = "labelPosition";
			this.labelPosition.Size = new System.Drawing.Size(90, 13);
			this.labelPosition.Text = "Position:";
			// 
			// positionCombo
			// 
			this.positionCombo.Location = new System.Drawing.Point(108, 77);
			this.positionCombo.Name = "positionCombo";
			this.positionCombo.Size = new System.Drawing.Size(364, 21);
			// 
			// labelComment
			// 
			this.labelComment.Location = new System.Drawing.Point(12, 110);
			this.labelComment.Name = "labelComment";
			this.labelComment.Size = new System.Drawing.Size(90, 13);
			this.labelComment.Text = "Comment:";
			// 
			// commentBox
			// 
			this.commentBox.Location = new System.Drawing.Point(108, 107);
			this.commentBox.Name = "commentBox";
			this.commentBox.Size = new System.Drawing.Size(364, 80);
			this.commentBox.Multiline = true;
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(316, 200);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.Text = "OK";
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(397, 200);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// 
			// UtilizationForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(484, 235);
			this.Controls.Add(this.infoLabel);
			this.Controls.Add(this.labelPosition);
			this.Controls.Add(this.positionCombo);
			this.Controls.Add(this.labelComment);
			this.Controls.Add(this.commentBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Name = "UtilizationForm";
			this.Text = "Utilization Review";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label infoLabel;
		private System.Windows.Forms.Label labelPosition;
		private System.Windows.Forms.ComboBox positionCombo;
		private System.Windows.Forms.Label labelComment;
		private System.Windows.Forms.TextBox commentBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
	}
}
