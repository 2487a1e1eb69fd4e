namespace Meltavex.PACS.Graphics.Drawing
{
	partial class TissueSensitivityForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
			this.btnMinus = new System.Windows.Forms.Button();
			this.trackBar = new System.Windows.Forms.TrackBar();
			this.btnPlus = new System.Windows.Forms.Button();
			this.labelSensitivity = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.trackBar)).BeginInit();
			this.SuspendLayout();
			// 
			// btnMinus
			// 
			this.btnMinus.Location = new System.Drawing.Point(12, 12);
			this.btnMinus.Name = "btnMinus";
			this.btnMinus.Size = new System.Drawing.Size(24, 24);
			this.btnMinus.TabIndex = 0;
			this.btnMinus.Text = "-";
			this.btnMinus.UseVisualStyleBackColor = true;
			// 
			// trackBar
			// 
			this.trackBar.Location = new System.Drawing.Point(42, 12);
			this.trackBar.Name = "trackBar";
			this.trackBar.Size = new System.Drawing.Size(104, 56);
			this.trackBar.TabIndex = 1;
			// 
			// btnPlus
			// 
			this.btnPlus.Location = new System.Drawing.Point(152, 12);
			this.btnPlus.Name = "btnPlus";
			this.btnPlus.Size = new System.Drawing.Size(24, 24);
			this.btnPlus.TabIndex = 2;
			this.btnPlus.Text = "+";
			this.btnPlus.UseVisualStyleBackColor = true;
			// 
			// labelSensitivity
			// 
			this.labelSensitivity.AutoSize = true;
			this.labelSensitivity.Location = new System.Drawing.Point(208, 16);
			this.labelSensitivity.Name = "labelSensitivity";
			this.labelSensitivity.Size = new System.Drawing.Size(16, 17);
			this.labelSensitivity.TabIndex = 3;
			this.labelSensitivity.Text = "1";
			// 
			// TissueSensitivityForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(255, 39);
			this.Controls.Add(this.labelSensitivity);
			this.Controls.Add(this.btnPlus);
			this.Controls.Add(this.trackBar);
			this.Controls.Add(this.btnMinus);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "TissueSensitivityForm";
			this.Text = "TissueSensitivity";
			((System.ComponentModel.ISupportInitialize)(this.trackBar)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button btnMinus;
		private System.Windows.Forms.TrackBar trackBar;
		private System.Windows.Forms.Button btnPlus;
		private System.Windows.Forms.Label labelSensitivity;
	}
}
