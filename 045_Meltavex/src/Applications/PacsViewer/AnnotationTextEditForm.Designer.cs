namespace Meltavex.Applications.PacsViewer
{
	partial class AnnotationTextEditForm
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
			this.labelModality = new System.Windows.Forms.Label();
			this.modalityCombo = new System.Windows.Forms.ComboBox();
			this.labelText = new System.Windows.Forms.Label();
			this.textBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelModality
			// 
			this.labelModality.Location = new System.Drawing.Point(12, 15);
			this.labelModality.Name = "labelModality";
			this.labelModality.Size = new System.Drawing.Size(80, 13);
			this.labelModality.Text = "Modality:";
			// 
			// modalityCombo
			// 
			this.modalityCombo.Location = new System.Drawing.Point(98, 12);
			this.modalityCombo.Name = "modalityCombo";
			this.modalityCombo.Size = new System.Drawing.Size(200, 21);
			// 
			// labelText
			// 
			this.labelText.Location = new System.Drawing.Point(12, 45);
			this.labelText.Name = "labelText";
			this.labelText.Size = new System.Drawing.Size(80, 13);
			this.labelText.Text = "Text:";
			// 
			// textBox
			// 
			this.textBox.Location = new System.Drawing.Point(98, 42);
			this.textBox.Name = "textBox";
			this.textBox.Size = new System.Drawing.Size(274, 20);
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(216, 80);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.Text = "OK";
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(297, 80);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// 
			// AnnotationTextEditForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(384, 115);
			this.Controls.Add(this.labelModality);
			this.Controls.Add(this.modalityCombo);
			this.Controls.Add(this.labelText);
			this.Controls.Add(this.textBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Name = "AnnotationTextEditForm";
			this.Text = "Annotation Text";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label labelModality;
		private System.Windows.Forms.ComboBox modalityCombo;
		private System.Windows.Forms.Label labelText;
		private System.Windows.Forms.TextBox textBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
	}
}
