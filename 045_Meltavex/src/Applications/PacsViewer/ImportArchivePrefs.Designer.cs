namespace Meltavex.Applications.PacsViewer
{
    partial class ImportArchivePrefs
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
            this.archiveCombo = new System.Windows.Forms.ComboBox();
            this.importBtn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // archiveCombo
            // 
            this.archiveCombo.FormattingEnabled = true;
            this.archiveCombo.Location = new System.Drawing.Point(15, 37);
            this.archiveCombo.Name = "archiveCombo";
            this.archiveCombo.Size = new System.Drawing.Size(121, 21);
            this.archiveCombo.TabIndex = 0;
            this.archiveCombo.SelectionChangeCommitted += new System.EventHandler(this.archiveCombo_SelectionChangeCommitted);
            // 
            // importBtn
            // 
            this.importBtn.Enabled = false;
            this.importBtn.Location = new System.Drawing.Point(173, 37);
            this.importBtn.Name = "importBtn";
            this.importBtn.Size = new System.Drawing.Size(75, 23);
            this.importBtn.TabIndex = 1;
            this.importBtn.Text = "Restore";
            this.importBtn.UseVisualStyleBackColor = true;
            this.importBtn.Click += new System.EventHandler(this.importBtn_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(161, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Most recent preference backups";
            // 
            // cancel
            // 
            this.cancel.Location = new System.Drawing.Point(258, 37);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(75, 23);
            this.cancel.TabIndex = 3;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new System.EventHandler(this.cancel_Click);
            // 
            // ImportArchivePrefs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(345, 85);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.importBtn);
            this.Controls.Add(this.archiveCombo);
            this.Name = "ImportArchivePrefs";
            this.Text = "Restore From Backup";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ComboBox archiveCombo;
        private System.Windows.Forms.Button importBtn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button cancel;
    }
}
