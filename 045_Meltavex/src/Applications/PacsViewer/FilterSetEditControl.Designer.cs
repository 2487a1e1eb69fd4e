namespace Meltavex.Applications.PacsViewer
{
	partial class FilterSetEditControl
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

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterSetEditControl));
			this._nameTextBox = new System.Windows.Forms.TextBox();
			this._nameLabel = new System.Windows.Forms.Label();
			this._filtersetPanel = new System.Windows.Forms.TableLayoutPanel();
			this._saveBtn = new System.Windows.Forms.Button();
			this._cancelBtn = new System.Windows.Forms.Button();
			this._topPanel = new System.Windows.Forms.Panel();
			this._bottomPanel = new System.Windows.Forms.Panel();
			this._topPanel.SuspendLayout();
			this._bottomPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _nameTextBox
			// 
			resources.ApplyResources(this._nameTextBox, "_nameTextBox");
			this._nameTextBox.Name = "_nameTextBox";
			// 
			// _nameLabel
			// 
			resources.ApplyResources(this._nameLabel, "_nameLabel");
			this._nameLabel.Name = "_nameLabel";
			// 
			// _filtersetPanel
			// 
			this._filtersetPanel.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this._filtersetPanel, "_filtersetPanel");
			this._filtersetPanel.Name = "_filtersetPanel";
			this._filtersetPanel.ColumnCount = 2;
			this._filtersetPanel.RowCount = 0;
			this._filtersetPanel.AutoScroll = false;
			this._filtersetPanel.SizeChanged += new System.EventHandler(this.OnFilterSetPanelSizeChanged);
			// 
			// _saveBtn
			// 
			resources.ApplyResources(this._saveBtn, "_saveBtn");
			this._saveBtn.Name = "_saveBtn";
			this._saveBtn.UseVisualStyleBackColor = true;
			this._saveBtn.Click += new System.EventHandler(this.OnSaveBtnClicked);
			// 
			// _cancelBtn
			// 
			resources.ApplyResources(this._cancelBtn, "_cancelBtn");
			this._cancelBtn.Name = "_cancelBtn";
			this._cancelBtn.UseVisualStyleBackColor = true;
			this._cancelBtn.Click += new System.EventHandler(this.OnCancelBtnClicked);
			// 
			// _topPanel
			// 
			this._topPanel.BackColor = System.Drawing.SystemColors.Control;
			this._topPanel.Controls.Add(this._nameTextBox);
			this._topPanel.Controls.Add(this._nameLabel);
			resources.ApplyResources(this._topPanel, "_topPanel");
			this._topPanel.Name = "_topPanel";
			// 
			// _bottomPanel
			// 
			this._bottomPanel.BackColor = System.Drawing.SystemColors.Control;
			this._bottomPanel.Controls.Add(this._saveBtn);
			this._bottomPanel.Controls.Add(this._cancelBtn);
			resources.ApplyResources(this._bottomPanel, "_bottomPanel");
			this._bottomPanel.Name = "_bottomPanel";
			// 
			// FilterSetEditControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlDark;
			this.Controls.Add(this._filtersetPanel);
			this.Controls.Add(this._bottomPanel);
			this.Controls.Add(this._topPanel);
			this.Name = "FilterSetEditControl";
			this._topPanel.ResumeLayout(false);
			this._topPanel.PerformLayout();
			this._bottomPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TextBox _nameTextBox;
		private System.Windows.Forms.Label _nameLabel;
		private System.Windows.Forms.TableLayoutPanel _filtersetPanel;
		private System.Windows.Forms.Button _saveBtn;
		private System.Windows.Forms.Button _cancelBtn;
		private System.Windows.Forms.Panel _topPanel;
		private System.Windows.Forms.Panel _bottomPanel;
	}
}
