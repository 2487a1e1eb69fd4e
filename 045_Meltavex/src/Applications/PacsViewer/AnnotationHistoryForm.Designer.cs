namespace Meltavex.Applications.PacsViewer
{
	partial class AnnotationHistoryForm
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
			this.undoButton = new System.Windows.Forms.Button();
			this.redoButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(12, 12);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(360, 30);
			this.labelInfo.Text = "Undo or redo the annotation changes of this image.";
			// 
			// undoButton
			// 
			this.undoButton.Location = new System.Drawing.Point(12, 75);
			this.undoButton.Name = "undoButton";
			this.undoButton.Size = new System.Drawing.Size(75, 23);
			this.undoButton.Text = "Undo";
			// 
			// redoButton
			// 
			this.redoButton.Location = new System.Drawing.Point(93, 75);
			this.redoButton.Name = "redoButton";
			this.redoButton.Size = new System.Drawing.Size(75, 23);
			this.redoButton.Text = "Redo";
			// 
			// closeButton
			// 
			this.closeButton.Location = new System.Drawing.Point(297, 75);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(75, 23);
			this.closeButton.Text = "Close";
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// 
			// AnnotationHistoryForm
			// 
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(384, 110);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.undoButton);
			this.Controls.Add(this.redoButton);
			this.Controls.Add(this.closeButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Name = "AnnotationHistoryForm";
			this.Text = "Annotation History";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.Button undoButton;
		private System.Windows.Forms.Button redoButton;
		private System.Windows.Forms.Button closeButton;
	}
}
