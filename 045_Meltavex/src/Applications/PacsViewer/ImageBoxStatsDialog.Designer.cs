namespace Meltavex.Applications.PacsViewer
{
    partial class ImageBoxStatsDialog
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
            this.components = new System.ComponentModel.Container();
            this.ImageBoxInfoTextBox = new System.Windows.Forms.TextBox();
            this.RefreshTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // ImageBoxInfoTextBox
            // 
            this.ImageBoxInfoTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ImageBoxInfoTextBox.Location = new System.Drawing.Point(12, 12);
            this.ImageBoxInfoTextBox.Multiline = true;
            this.ImageBoxInfoTextBox.Name = "ImageBoxInfoTextBox";
            this.ImageBoxInfoTextBox.Size = new System.Drawing.Size(528, 558);
            this.ImageBoxInfoTextBox.TabIndex = 0;
            // 
            // ImageBoxStats
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(552, 582);
            this.Controls.Add(this.ImageBoxInfoTextBox);
            this.Name = "ImageBoxStats";
            this.Text = "Image Box Stats";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox ImageBoxInfoTextBox;
        private System.Windows.Forms.Timer RefreshTimer;
    }
}
