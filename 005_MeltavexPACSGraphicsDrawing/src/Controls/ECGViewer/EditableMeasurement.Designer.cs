namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
    partial class EditableMeasurement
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
            this._unitsLabel = new System.Windows.Forms.Label();
            this._valueTextBox = new System.Windows.Forms.TextBox();
            this._valueLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _unitsLabel
            // 
            this._unitsLabel.AutoSize = true;
            this._unitsLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this._unitsLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._unitsLabel.Location = new System.Drawing.Point(118, 0);
            this._unitsLabel.Name = "_unitsLabel";
            this._unitsLabel.Size = new System.Drawing.Size(35, 13);
            this._unitsLabel.TabIndex = 6;
            this._unitsLabel.Text = "label1";
            this._unitsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _valueTextBox
            // 
            this._valueTextBox.Dock = System.Windows.Forms.DockStyle.Left;
            this._valueTextBox.Location = new System.Drawing.Point(83, 0);
            this._valueTextBox.Name = "_valueTextBox";
            this._valueTextBox.Size = new System.Drawing.Size(35, 20);
            this._valueTextBox.TabIndex = 2;
            // 
            // _valueLabel
            // 
            this._valueLabel.AutoSize = true;
            this._valueLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this._valueLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this._valueLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._valueLabel.Location = new System.Drawing.Point(0, 0);
            this._valueLabel.Name = "_valueLabel";
            this._valueLabel.Size = new System.Drawing.Size(83, 15);
            this._valueLabel.TabIndex = 1;
            this._valueLabel.Text = "P Offset Value";
            this._valueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // EditableMeasurement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this._unitsLabel);
            this.Controls.Add(this._valueTextBox);
            this.Controls.Add(this._valueLabel);
            this.Name = "EditableMeasurement";
            this.Size = new System.Drawing.Size(153, 21);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label _valueLabel;
        public System.Windows.Forms.TextBox _valueTextBox;
        private System.Windows.Forms.Label _unitsLabel;
    }
}
