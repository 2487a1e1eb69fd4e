namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms
{
    partial class EditDefinitionSequenceControl
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label        label1;
        private System.Windows.Forms.Label        _modalityLabel;
        private System.Windows.Forms.ComboBox     _cboModalities;
        private System.Windows.Forms.Button       _addBtn;
        private System.Windows.Forms.Button       _removeBtn;
        private System.Windows.Forms.ListView     _lvStudyDescriptions;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Button       _editBtn;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditDefinitionSequenceControl));
            this.label1 = new System.Windows.Forms.Label();
            this._modalityLabel = new System.Windows.Forms.Label();
            this._cboModalities = new System.Windows.Forms.ComboBox();
            this._addBtn = new System.Windows.Forms.Button();
            this._removeBtn = new System.Windows.Forms.Button();
            this._lvStudyDescriptions = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this._editBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _modalityLabel
            // 
            resources.ApplyResources(this._modalityLabel, "_modalityLabel");
            this._modalityLabel.Name = "_modalityLabel";
            // 
            // _cboModalities
            // 
            this._cboModalities.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboModalities.FormattingEnabled = true;
            resources.ApplyResources(this._cboModalities, "_cboModalities");
            this._cboModalities.Name = "_cboModalities";
            this._cboModalities.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // _addBtn
            // 
            resources.ApplyResources(this._addBtn, "_addBtn");
            this._addBtn.Name = "_addBtn";
            this._addBtn.UseVisualStyleBackColor = true;
            this._addBtn.Click += new System.EventHandler(this.OnAddClicked);
            // 
            // _removeBtn
            // 
            resources.ApplyResources(this._removeBtn, "_removeBtn");
            this._removeBtn.Name = "_removeBtn";
            this._removeBtn.UseVisualStyleBackColor = true;
            this._removeBtn.Click += new System.EventHandler(this.OnRemoveClicked);
            // 
            // _lvStudyDescriptions
            // 
            resources.ApplyResources(this._lvStudyDescriptions, "_lvStudyDescriptions");
            this._lvStudyDescriptions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this._lvStudyDescriptions.FullRowSelect = true;
            this._lvStudyDescriptions.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._lvStudyDescriptions.LabelEdit = true;
            this._lvStudyDescriptions.MultiSelect = false;
            this._lvStudyDescriptions.Name = "_lvStudyDescriptions";
            this._lvStudyDescriptions.UseCompatibleStateImageBehavior = false;
            this._lvStudyDescriptions.View = System.Windows.Forms.View.Details;
            this._lvStudyDescriptions.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.OnLabelEditEnd);
            this._lvStudyDescriptions.BeforeLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.OnLabelEditBegin);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // _editBtn
            // 
            resources.ApplyResources(this._editBtn, "_editBtn");
            this._editBtn.Name = "_editBtn";
            this._editBtn.UseVisualStyleBackColor = true;
            this._editBtn.Click += new System.EventHandler(this.OnEditBtnClicked);
            // 
            // EditDefinitionSequenceControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._editBtn);
            this.Controls.Add(this._lvStudyDescriptions);
            this.Controls.Add(this._removeBtn);
            this.Controls.Add(this._addBtn);
            this.Controls.Add(this._cboModalities);
            this.Controls.Add(this._modalityLabel);
            this.Controls.Add(this.label1);
            this.Name = "EditDefinitionSequenceControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
