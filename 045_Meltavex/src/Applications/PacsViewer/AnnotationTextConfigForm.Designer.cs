namespace Meltavex.Applications.PacsViewer
{
	partial class AnnotationTextConfigForm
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
			this.lexiconPage = new Meltavex.Applications.PacsViewer.OptionsPageLexicon();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lexiconPage
			// 
			this.lexiconPage.Location = new System.Drawing.Point(12, 12);
			this.lexiconPage.Name = "lexiconPage";
			this.lexiconPage.Size = new System.Drawing.Size(460, 300);
			// 
			// closeButton
			// 
			this.closeButton.Location = new System.Drawing.Point(397, 324);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(75, 23);
			this.closeButton.Text = "Close";
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// 
			// AnnotationTextConfigForm
			// 
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(484, 359);
			this.Controls.Add(this.lexiconPage);
			this.Controls.Add(this.closeButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Name = "AnnotationTextConfigForm";
			this.Text = "Annotation Text";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private Meltavex.Applications.PacsViewer.OptionsPageLexicon lexiconPage;
		private System.Windows.Forms.Button closeButton;
	}
}
