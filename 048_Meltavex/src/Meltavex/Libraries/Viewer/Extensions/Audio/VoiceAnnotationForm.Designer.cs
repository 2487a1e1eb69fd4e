namespace Meltavex.Libraries.Viewer.Extensions.Audio
{
    partial class VoiceAnnotationForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox textBoxMoves;
        private System.Windows.Forms.Label labelMoves;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VoiceAnnotationForm));
            this.textBoxMoves = new System.Windows.Forms.TextBox();
            this.labelMoves = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxMoves
            // 
            this.textBoxMoves.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxMoves, "textBoxMoves");
            this.textBoxMoves.Name = "textBoxMoves";
            this.textBoxMoves.ReadOnly = true;
            this.textBoxMoves.TabStop = false;
            // 
            // labelMoves
            // 
            this.labelMoves.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelMoves, "labelMoves");
            this.labelMoves.Name = "labelMoves";
            // 
            // VoiceAnnotationForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.textBoxMoves);
            this.Controls.Add(this.labelMoves);
            this.Name = "VoiceAnnotationForm";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
            this.Controls.SetChildIndex(this.labelContext, 0);
            this.Controls.SetChildIndex(this.trackBar, 0);
            this.Controls.SetChildIndex(this.buttonPause, 0);
            this.Controls.SetChildIndex(this.buttonSave, 0);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.Controls.SetChildIndex(this.buttonRecord, 0);
            this.Controls.SetChildIndex(this.buttonPlay, 0);
            this.Controls.SetChildIndex(this.labelPosition, 0);
            this.Controls.SetChildIndex(this.labelLength, 0);
            this.Controls.SetChildIndex(this.labelStatus, 0);
            this.Controls.SetChildIndex(this.labelStatusBlink, 0);
            this.Controls.SetChildIndex(this.textBoxPosition, 0);
            this.Controls.SetChildIndex(this.textBoxLength, 0);
            this.Controls.SetChildIndex(this.labelMoves, 0);
            this.Controls.SetChildIndex(this.textBoxMoves, 0);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
