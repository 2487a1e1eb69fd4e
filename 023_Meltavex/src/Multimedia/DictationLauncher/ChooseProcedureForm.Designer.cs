namespace Meltavex.Multimedia.DictationLauncher
{
    partial class ChooseProcedureForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseProcedureForm));
            this._labelSelectInstructions = new System.Windows.Forms.Label();
            this.btnContinue = new System.Windows.Forms.Button();
            this._labelInstructions = new System.Windows.Forms.Label();
            this.btnCreateProcedure = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.listResults = new System.Windows.Forms.ListView();
            this._columnPatientGroup = new System.Windows.Forms.ColumnHeader();
            this._columnPatientName = new System.Windows.Forms.ColumnHeader();
            this._columnProcedure = new System.Windows.Forms.ColumnHeader();
            this._columnDate = new System.Windows.Forms.ColumnHeader();
            this._columnAccession = new System.Windows.Forms.ColumnHeader();
            this._columnStatus = new System.Windows.Forms.ColumnHeader();
            this._columnID = new System.Windows.Forms.ColumnHeader();
            this.btnCreateProcedure1 = new System.Windows.Forms.Button();
            this._createPanel = new System.Windows.Forms.Panel();
            this._choosePanel = new System.Windows.Forms.Panel();
            this._createPanel.SuspendLayout();
            this._choosePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _labelSelectInstructions
            // 
            resources.ApplyResources(this._labelSelectInstructions, "_labelSelectInstructions");
            this._labelSelectInstructions.Name = "_labelSelectInstructions";
            // 
            // btnContinue
            // 
            resources.ApplyResources(this.btnContinue, "btnContinue");
            this.btnContinue.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.UseVisualStyleBackColor = true;
            this.btnContinue.Click += new System.EventHandler(this.btnContinue1_Click);
            // 
            // _labelInstructions
            // 
            resources.ApplyResources(this._labelInstructions, "_labelInstructions");
            this._labelInstructions.Name = "_labelInstructions";
            // 
            // btnCreateProcedure
            // 
            resources.ApplyResources(this.btnCreateProcedure, "btnCreateProcedure");
            this.btnCreateProcedure.Name = "btnCreateProcedure";
            this.btnCreateProcedure.UseVisualStyleBackColor = true;
            this.btnCreateProcedure.Click += new System.EventHandler(this.ButtonCreateProcedureClick);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // listResults
            // 
            resources.ApplyResources(this.listResults, "listResults");
            this.listResults.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._columnPatientGroup,
            this._columnPatientName,
            this._columnProcedure,
            this._columnDate,
            this._columnAccession,
            this._columnStatus,
            this._columnID});
            this.listResults.FullRowSelect = true;
            this.listResults.GridLines = true;
            this.listResults.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listResults.Name = "listResults";
            this.listResults.UseCompatibleStateImageBehavior = false;
            this.listResults.View = System.Windows.Forms.View.Details;
            this.listResults.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listResults_ItemSelectionChanged);
            // 
            // _columnPatientGroup
            // 
            resources.ApplyResources(this._columnPatientGroup, "_columnPatientGroup");
            // 
            // _columnPatientName
            // 
            resources.ApplyResources(this._columnPatientName, "_columnPatientName");
            // 
            // _columnProcedure
            // 
            resources.ApplyResources(this._columnProcedure, "_columnProcedure");
            // 
            // _columnDate
            // 
            resources.ApplyResources(this._columnDate, "_columnDate");
            // 
            // _columnAccession
            // 
            resources.ApplyResources(this._columnAccession, "_columnAccession");
            // 
            // _columnStatus
            // 
            resources.ApplyResources(this._columnStatus, "_columnStatus");
            // 
            // _columnID
            // 
            resources.ApplyResources(this._columnID, "_columnID");
            // 
            // btnCreateProcedure1
            // 
            resources.ApplyResources(this.btnCreateProcedure1, "btnCreateProcedure1");
            this.btnCreateProcedure1.Name = "btnCreateProcedure1";
            this.btnCreateProcedure1.UseVisualStyleBackColor = true;
            this.btnCreateProcedure1.Click += new System.EventHandler(this.ButtonCreateProcedureClick);
            // 
            // _createPanel
            // 
            resources.ApplyResources(this._createPanel, "_createPanel");
            this._createPanel.Controls.Add(this._labelInstructions);
            this._createPanel.Controls.Add(this.btnCreateProcedure);
            this._createPanel.Name = "_createPanel";
            // 
            // _choosePanel
            // 
            resources.ApplyResources(this._choosePanel, "_choosePanel");
            this._choosePanel.Controls.Add(this.btnCreateProcedure1);
            this._choosePanel.Controls.Add(this._labelSelectInstructions);
            this._choosePanel.Controls.Add(this.listResults);
            this._choosePanel.Name = "_choosePanel";
            // 
            // ChooseProcedureForm
            // 
            this.AcceptButton = this.btnContinue;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnContinue);
            this.Controls.Add(this._choosePanel);
            this.Controls.Add(this._createPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChooseProcedureForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ChooseProcedureFormLoad);
            this._createPanel.ResumeLayout(false);
            this._choosePanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label _labelSelectInstructions;
        private System.Windows.Forms.Button btnContinue;
        private System.Windows.Forms.Label _labelInstructions;
        private System.Windows.Forms.Button btnCreateProcedure;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnCreateProcedure1;
        private System.Windows.Forms.ListView listResults;
        private System.Windows.Forms.ColumnHeader _columnID;
        private System.Windows.Forms.ColumnHeader _columnProcedure;
        private System.Windows.Forms.ColumnHeader _columnPatientGroup;
        private System.Windows.Forms.ColumnHeader _columnStatus;
        private System.Windows.Forms.ColumnHeader _columnDate;
        private System.Windows.Forms.ColumnHeader _columnPatientName;
        private System.Windows.Forms.ColumnHeader _columnAccession;
        private System.Windows.Forms.Panel _createPanel;
        private System.Windows.Forms.Panel _choosePanel;
    }
}
