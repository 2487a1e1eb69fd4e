namespace Meltavex.Applications.PacsViewer
{
    partial class ReportWorkflowMgrForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportWorkflowMgrForm));
            this._Openbtn = new System.Windows.Forms.Button();
            this._CancelBtn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.listchkbxAvailableSources = new System.Windows.Forms.CheckedListBox();
            this.SuspendLayout();
            // 
            // _Openbtn
            // 
            this._Openbtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this._Openbtn, "_Openbtn");
            this._Openbtn.Name = "_Openbtn";
            this._Openbtn.UseVisualStyleBackColor = true;
            this._Openbtn.Click += new System.EventHandler(this.Openbtn_Click);
            // 
            // _CancelBtn
            // 
            this._CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._CancelBtn, "_CancelBtn");
            this._CancelBtn.Name = "_CancelBtn";
            this._CancelBtn.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // listchkbxAvailableSources
            // 
            this.listchkbxAvailableSources.CheckOnClick = true;
            this.listchkbxAvailableSources.FormattingEnabled = true;
            resources.ApplyResources(this.listchkbxAvailableSources, "listchkbxAvailableSources");
            this.listchkbxAvailableSources.Name = "listchkbxAvailableSources";
            // 
            // ReportWorkflowMgrForm
            // 
            this.AcceptButton = this._Openbtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._CancelBtn;
            this.ControlBox = false;
            this.Controls.Add(this.listchkbxAvailableSources);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._CancelBtn);
            this.Controls.Add(this._Openbtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReportWorkflowMgrForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button _Openbtn;
        private System.Windows.Forms.Button _CancelBtn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckedListBox listchkbxAvailableSources;
    }
}
