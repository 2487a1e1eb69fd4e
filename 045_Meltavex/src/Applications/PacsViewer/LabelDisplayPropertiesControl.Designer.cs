namespace Meltavex.Applications.PacsViewer
{
	partial class LabelDisplayPropertiesControl
	{
		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelDisplayPropertiesControl));
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this._reset = new System.Windows.Forms.Button();
			this._colorBtn = new System.Windows.Forms.Button();
			this.label8 = new System.Windows.Forms.Label();
			this._fontSizeCombo = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this._colorChooserDlg = new System.Windows.Forms.ColorDialog();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this._reset);
			this.groupBox2.Controls.Add(this._colorBtn);
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Controls.Add(this._fontSizeCombo);
			this.groupBox2.Controls.Add(this.label7);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// _reset
			// 
			resources.ApplyResources(this._reset, "_reset");
			this._reset.Name = "_reset";
			this._reset.UseVisualStyleBackColor = true;
			this._reset.Click += new System.EventHandler(this.OnResetClick);
			// 
			// _colorBtn
			// 
			resources.ApplyResources(this._colorBtn, "_colorBtn");
			this._colorBtn.Name = "_colorBtn";
			this._colorBtn.UseVisualStyleBackColor = true;
			this._colorBtn.Click += new System.EventHandler(this.OnColorBtnClicked);
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// _fontSizeCombo
			// 
			this._fontSizeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._fontSizeCombo.FormattingEnabled = true;
			resources.ApplyResources(this._fontSizeCombo, "_fontSizeCombo");
			this._fontSizeCombo.Name = "_fontSizeCombo";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// LabelDisplayPropertiesControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox2);
			this.Name = "LabelDisplayPropertiesControl";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button _colorBtn;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ComboBox _fontSizeCombo;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ColorDialog _colorChooserDlg;
		private System.Windows.Forms.Button _reset;
	}
}
