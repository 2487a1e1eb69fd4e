using System.Collections.Generic;
namespace Meltavex.Applications.PacsViewer
{
	partial class MeasurementAnalysisForm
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
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasurementAnalysisForm));
			this._closeBtn = new System.Windows.Forms.Button();
			this._modeTabs = new System.Windows.Forms.TabControl();
			this._reportBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _closeBtn
			// 
			resources.ApplyResources(this._closeBtn, "_closeBtn");
			this._closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._closeBtn.Name = "_closeBtn";
			this._closeBtn.UseVisualStyleBackColor = true;
			this._closeBtn.Click += new System.EventHandler(this.OnDone);
			// 
			// _modeTabs
		   // 
			resources.ApplyResources(this._modeTabs, "_modeTabs");
			this._modeTabs.Name = "_modeTabs";
			this._modeTabs.SelectedIndex = 0;
			// 
			// _reportBtn
			// 
			resources.ApplyResources(this._reportBtn, "_reportBtn");
			this._reportBtn.Name = "_reportBtn";
			this._reportBtn.UseVisualStyleBackColor = true;
			this._reportBtn.Click += new System.EventHandler(this.OnCreateReport);
			// 
			// MeasurementAnalysisForm
			// 
			this.AcceptButton = this._closeBtn;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this._closeBtn;
			this.ControlBox = false;
			this.Controls.Add(this._modeTabs);
			this.Controls.Add(this._reportBtn);
			this.Controls.Add(this._closeBtn);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MeasurementAnalysisForm";
			this.SaveLocation = true;
			this.SaveSize = true;
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClosed);
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);
		}

		#endregion
		private Dictionary<string, MeasurementBox> _namedMeasurements = new Dictionary<string, MeasurementBox>();
		private Dictionary<string, CalculationBox> _namedCalculations = new Dictionary<string, CalculationBox>();
		private System.Windows.Forms.Button _closeBtn;
		private System.Windows.Forms.Button _reportBtn;
		private System.Windows.Forms.TabControl _modeTabs;
		private System.Windows.Forms.TextBox _notesBox;
	}
}
