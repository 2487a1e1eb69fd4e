namespace Meltavex.Pacs.StudyPresenter.WinForms
{
    partial class EditStudyPresenterMapForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._lblModality = new System.Windows.Forms.Label();
            this._cboModality = new System.Windows.Forms.ComboBox();
            this._lblStudyPresenter = new System.Windows.Forms.Label();
            this._cboStudyPresenter = new System.Windows.Forms.ComboBox();
            this._btnOk = new System.Windows.Forms.Button();
            this._btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _lblModality
            // 
            this._lblModality.AutoSize = true;
            this._lblModality.Location = new System.Drawing.Point(13, 13);
            this._lblModality.Name = "_lblModality";
            this._lblModality.Size = new System.Drawing.Size(46, 13);
            this._lblModality.TabIndex = 0;
            this._lblModality.Text = "Modality";
            // 
            // _cboModality
            // 
            this._cboModality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboModality.FormattingEnabled = true;
            this._cboModality.Location = new System.Drawing.Point(16, 30);
            this._cboModality.Name = "_cboModality";
            this._cboModality.Size = new System.Drawing.Size(256, 21);
            this._cboModality.TabIndex = 1;
            this._cboModality.SelectionChangeCommitted += new System.EventHandler(this.OnModalitySelectionChangeCommitted);
            // 
            // _lblStudyPresenter
            // 
            this._lblStudyPresenter.AutoSize = true;
            this._lblStudyPresenter.Location = new System.Drawing.Point(13, 63);
            this._lblStudyPresenter.Name = "_lblStudyPresenter";
            this._lblStudyPresenter.Size = new System.Drawing.Size(82, 13);
            this._lblStudyPresenter.TabIndex = 2;
            this._lblStudyPresenter.Text = "Study presenter";
            // 
            // _cboStudyPresenter
            // 
            this._cboStudyPresenter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboStudyPresenter.FormattingEnabled = true;
            this._cboStudyPresenter.Location = new System.Drawing.Point(16, 80);
            this._cboStudyPresenter.Name = "_cboStudyPresenter";
            this._cboStudyPresenter.Size = new System.Drawing.Size(256, 21);
            this._cboStudyPresenter.TabIndex = 3;
            this._cboStudyPresenter.SelectionChangeCommitted += new System.EventHandler(this.OnStudyPresenterSelectionChangeCommitted);
            // 
            // _btnOk
            // 
            this._btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btnOk.Location = new System.Drawing.Point(116, 118);
            this._btnOk.Name = "_btnOk";
            this._btnOk.Size = new System.Drawing.Size(75, 23);
            this._btnOk.TabIndex = 4;
            this._btnOk.Text = "Ok";
            this._btnOk.UseVisualStyleBackColor = true;
            // 
            // _btnCancel
            // 
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnCancel.Location = new System.Drawing.Point(197, 118);
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.Size = new System.Drawing.Size(75, 23);
            this._btnCancel.TabIndex = 5;
            this._btnCancel.Text = "Cancel";
            this._btnCancel.UseVisualStyleBackColor = true;
            // 
            // EditStudyPresenterMapForm
            // 
            this.AcceptButton = this._btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._btnCancel;
            this.ClientSize = new System.Drawing.Size(288, 153);
            this.Controls.Add(this._btnCancel);
            this.Controls.Add(this._btnOk);
            this.Controls.Add(this._cboStudyPresenter);
            this.Controls.Add(this._lblStudyPresenter);
            this.Controls.Add(this._cboModality);
            this.Controls.Add(this._lblModality);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditStudyPresenterMapForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Study Presenter Mapping";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label _lblModality;
        private System.Windows.Forms.ComboBox _cboModality;
        private System.Windows.Forms.Label _lblStudyPresenter;
        private System.Windows.Forms.ComboBox _cboStudyPresenter;
        private System.Windows.Forms.Button _btnOk;
        private System.Windows.Forms.Button _btnCancel;
    }
}
