namespace Meltavex.Pacs.StudyPresenter.WinForms
{
    partial class ManageStudyPresentersForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageStudyPresentersForm));
            this.label1 = new System.Windows.Forms.Label();
            this._cboDefaultStudyPresenter = new System.Windows.Forms.ComboBox();
            this._btnOk = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._btnEditStudyPresenter = new System.Windows.Forms.Button();
            this._lstAvailableStudyPresenters = new System.Windows.Forms.ListBox();
            this._mapStudyPresenters = new StudyPresenter.WinForms.MapStudyPresentersControl();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(116, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Default study presenter";
            // 
            // _cboDefaultStudyPresenter
            // 
            this._cboDefaultStudyPresenter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboDefaultStudyPresenter.FormattingEnabled = true;
            this._cboDefaultStudyPresenter.Location = new System.Drawing.Point(16, 30);
            this._cboDefaultStudyPresenter.Name = "_cboDefaultStudyPresenter";
            this._cboDefaultStudyPresenter.Size = new System.Drawing.Size(256, 21);
            this._cboDefaultStudyPresenter.TabIndex = 1;
            this._cboDefaultStudyPresenter.SelectionChangeCommitted += new System.EventHandler(this.OnDefaultStudyPresenterSelectionChangeCommitted);
            // 
            // _btnOk
            // 
            this._btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btnOk.Location = new System.Drawing.Point(315, 464);
            this._btnOk.Name = "_btnOk";
            this._btnOk.Size = new System.Drawing.Size(75, 23);
            this._btnOk.TabIndex = 3;
            this._btnOk.Text = "Ok";
            this._btnOk.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._btnEditStudyPresenter);
            this.groupBox1.Controls.Add(this._lstAvailableStudyPresenters);
            this.groupBox1.Location = new System.Drawing.Point(16, 288);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(373, 165);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Configure study presenters";
            // 
            // _btnEditStudyPresenter
            // 
            this._btnEditStudyPresenter.Location = new System.Drawing.Point(287, 134);
            this._btnEditStudyPresenter.Name = "_btnEditStudyPresenter";
            this._btnEditStudyPresenter.Size = new System.Drawing.Size(75, 23);
            this._btnEditStudyPresenter.TabIndex = 1;
            this._btnEditStudyPresenter.Text = "Edit";
            this._btnEditStudyPresenter.UseVisualStyleBackColor = true;
            this._btnEditStudyPresenter.Click += new System.EventHandler(this.OnEditButtonClicked);
            // 
            // _lstAvailableStudyPresenters
            // 
            this._lstAvailableStudyPresenters.FormattingEnabled = true;
            this._lstAvailableStudyPresenters.Location = new System.Drawing.Point(7, 20);
            this._lstAvailableStudyPresenters.Name = "_lstAvailableStudyPresenters";
            this._lstAvailableStudyPresenters.Size = new System.Drawing.Size(355, 108);
            this._lstAvailableStudyPresenters.TabIndex = 0;
            this._lstAvailableStudyPresenters.SelectedValueChanged += new System.EventHandler(this.OnAvailableStudyPresentersSelectedValueChanged);
            this._lstAvailableStudyPresenters.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.OnAvailableStudyPresentersDoubleClicked);
            // 
            // _mapStudyPresenters
            // 
            this._mapStudyPresenters.Location = new System.Drawing.Point(16, 63);
            this._mapStudyPresenters.Name = "_mapStudyPresenters";
            this._mapStudyPresenters.Size = new System.Drawing.Size(373, 214);
            this._mapStudyPresenters.TabIndex = 5;
            // 
            // ManageStudyPresentersForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(408, 500);
            this.Controls.Add(this._mapStudyPresenters);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._btnOk);
            this.Controls.Add(this._cboDefaultStudyPresenter);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ManageStudyPresentersForm";
            this.Text = "Manage Study Presenters";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox _cboDefaultStudyPresenter;
        private System.Windows.Forms.Button _btnOk;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button _btnEditStudyPresenter;
        private System.Windows.Forms.ListBox _lstAvailableStudyPresenters;
        private MapStudyPresentersControl _mapStudyPresenters;
    }
}
