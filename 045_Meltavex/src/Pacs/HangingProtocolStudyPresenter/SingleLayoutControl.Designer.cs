namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    partial class SingleLayoutControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SingleLayoutControl));
            this.label1 = new System.Windows.Forms.Label();
            this._singleComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _singleComboBox
            // 
            this._singleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._singleComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._singleComboBox, "_singleComboBox");
            this._singleComboBox.Name = "_singleComboBox";
            this._singleComboBox.SelectedIndexChanged += new System.EventHandler(this.OnPropertyChanged);
            // 
            // SingleLayoutControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._singleComboBox);
            this.Controls.Add(this.label1);
            this.Name = "SingleLayoutControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox _singleComboBox;
    }
}
