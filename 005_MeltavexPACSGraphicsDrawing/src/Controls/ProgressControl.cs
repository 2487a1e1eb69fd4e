/*
 * Shows a progress bar, a status label and a cancel button, and raises Cancelled when the button
 * is clicked. UpdateValue sets the bar, capping values above 100. SetBenchmarkProgress disables
 * cancelling and shows an initializing message. RestoreProgress resets the bar to zero, re-enables
 * the button and restores the calculating message.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
	public class ProgressControl : UserControl
	{
		public event EventHandler Cancelled;

		private System.ComponentModel.IContainer components;
		private ProgressBar progressBar1;
		private Label label1;
		private Button button1;

		public ProgressControl()
		{
			InitializeComponent();
		}
		public void UpdateValue(int value)
		{
			// Values over 100 are capped to the bar's default maximum, so 130 shows as 100.
			if (value <= 100)
			{
				progressBar1.Value = value;
			}
			else
			{
				progressBar1.Value = 100;
			}
		}

		public void UpdateValue(int value, string status)
		{
			UpdateValue(value);

			label1.Text = status;
		}

		public void SetBenchmarkProgress()
		{
			string message = Strings.Initializing;

			button1.Enabled = false;

			label1.Text = message;
		}

		public void RestoreProgress()
		{
			string message = Strings.Calculating;

			progressBar1.Value = 0;

			button1.Enabled = true;

			label1.Text = message;
		}

		protected void OnCancelled(EventArgs e)
		{
			if (Cancelled != null)
				Cancelled(this, e);
		}
		private void button1_Click(object sender, EventArgs e)
		{
			OnCancelled(new EventArgs());
		}

		protected override void Dispose(bool disposing)
		{
			// Only the designer container is disposed here; when disposing is false, only the base
			// cleanup runs.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// progressBar1
			//
			this.progressBar1.Location = new System.Drawing.Point(24, 13);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(346, 23);
			this.progressBar1.Style = ProgressBarStyle.Continuous;
			this.progressBar1.TabIndex = 0;
			//
			// label1
			//
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(172, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(68, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = Strings.Calculating;
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// button1
			//
			this.button1.BackColor = System.Drawing.Color.LightGray;
			this.button1.Location = new System.Drawing.Point(295, 43);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 2;
			this.button1.Text = Strings.Cancel;
			this.button1.UseVisualStyleBackColor = false;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			//
			// ProgressControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.BorderStyle = BorderStyle.Fixed3D;
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.progressBar1);
			this.Cursor = System.Windows.Forms.Cursors.AppStarting;
			this.Name = "ProgressControl";
			this.Size = new System.Drawing.Size(390, 70);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
