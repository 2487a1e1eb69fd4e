namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    partial class ProcessedLayoutControl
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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessedLayoutControl));
            this.label1 = new System.Windows.Forms.Label();
            this._processedComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _processedComboBox
            // 
            this._processedComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._processedComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._processedComboBox, "_processedComboBox");
            this._processedComboBox.Name = "_processedComboBox";
            this._processedComboBox.SelectedIndexChanged += new System.EventHandler(this.OnPropertyChanged);
            // 
            // ProcessedLayoutControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._processedComboBox);
            this.Controls.Add(this.label1);
            this.Name = "ProcessedLayoutControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox _processedComboBox;
    }
}
