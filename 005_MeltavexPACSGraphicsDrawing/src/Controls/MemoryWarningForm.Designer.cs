namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    partial class MemoryWarningForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MemoryWarningForm));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            this.labelGraphicsMemory = new System.Windows.Forms.Label();
            this.textBoxGraphicsMemory = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxSharedMemory = new System.Windows.Forms.TextBox();
            this.labelSharedMemory = new System.Windows.Forms.Label();
            this.labelWholeSeries = new System.Windows.Forms.Label();
            this.textBoxWholeSeries = new System.Windows.Forms.TextBox();
            this.numericUpDownMultiple = new System.Windows.Forms.NumericUpDown();
            this.labelMultiple = new System.Windows.Forms.Label();
            this.labelResultSeries = new System.Windows.Forms.Label();
            this.textBoxResultSeries = new System.Windows.Forms.TextBox();
            this.labelRatio = new System.Windows.Forms.Label();
            this.textBoxRatio = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMultiple)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonReset
            // 
            resources.ApplyResources(this.buttonReset, "buttonReset");
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // labelGraphicsMemory
            // 
            resources.ApplyResources(this.labelGraphicsMemory, "labelGraphicsMemory");
            this.labelGraphicsMemory.Name = "labelGraphicsMemory";
            // 
            // textBoxGraphicsMemory
            // 
            resources.ApplyResources(this.textBoxGraphicsMemory, "textBoxGraphicsMemory");
            this.textBoxGraphicsMemory.Name = "textBoxGraphicsMemory";
            this.textBoxGraphicsMemory.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBoxSharedMemory
            // 
            resources.ApplyResources(this.textBoxSharedMemory, "textBoxSharedMemory");
            this.textBoxSharedMemory.Name = "textBoxSharedMemory";
            this.textBoxSharedMemory.ReadOnly = true;
            // 
            // labelSharedMemory
            // 
            resources.ApplyResources(this.labelSharedMemory, "labelSharedMemory");
            this.labelSharedMemory.Name = "labelSharedMemory";
            // 
            // labelWholeSeries
            // 
            resources.ApplyResources(this.labelWholeSeries, "labelWholeSeries");
            this.labelWholeSeries.Name = "labelWholeSeries";
            // 
            // textBoxWholeSeries
            // 
            resources.ApplyResources(this.textBoxWholeSeries, "textBoxWholeSeries");
            this.textBoxWholeSeries.Name = "textBoxWholeSeries";
            this.textBoxWholeSeries.ReadOnly = true;
            // 
            // numericUpDownMultiple
            // 
            resources.ApplyResources(this.numericUpDownMultiple, "numericUpDownMultiple");
            this.numericUpDownMultiple.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownMultiple.Name = "numericUpDownMultiple";
            this.numericUpDownMultiple.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownMultiple.ValueChanged += new System.EventHandler(this.numericUpDownMultiple_ValueChanged);
            // 
            // labelMultiple
            // 
            resources.ApplyResources(this.labelMultiple, "labelMultiple");
            this.labelMultiple.Name = "labelMultiple";
            // 
            // labelResultSeries
            // 
            resources.ApplyResources(this.labelResultSeries, "labelResultSeries");
            this.labelResultSeries.Name = "labelResultSeries";
            // 
            // textBoxResultSeries
            // 
            resources.ApplyResources(this.textBoxResultSeries, "textBoxResultSeries");
            this.textBoxResultSeries.Name = "textBoxResultSeries";
            this.textBoxResultSeries.ReadOnly = true;
            // 
            // labelRatio
            // 
            resources.ApplyResources(this.labelRatio, "labelRatio");
            this.labelRatio.Name = "labelRatio";
            // 
            // textBoxRatio
            // 
            resources.ApplyResources(this.textBoxRatio, "textBoxRatio");
            this.textBoxRatio.Name = "textBoxRatio";
            this.textBoxRatio.ReadOnly = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.numericUpDownMultiple);
            this.groupBox1.Controls.Add(this.textBoxRatio);
            this.groupBox1.Controls.Add(this.textBoxResultSeries);
            this.groupBox1.Controls.Add(this.labelMultiple);
            this.groupBox1.Controls.Add(this.labelRatio);
            this.groupBox1.Controls.Add(this.labelResultSeries);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // MemoryWarningForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxWholeSeries);
            this.Controls.Add(this.textBoxSharedMemory);
            this.Controls.Add(this.textBoxGraphicsMemory);
            this.Controls.Add(this.labelWholeSeries);
            this.Controls.Add(this.labelSharedMemory);
            this.Controls.Add(this.labelGraphicsMemory);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonReset);
            this.Name = "MemoryWarningForm";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMultiple)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonReset;
        private System.Windows.Forms.Label labelGraphicsMemory;
        private System.Windows.Forms.TextBox textBoxGraphicsMemory;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxSharedMemory;
        private System.Windows.Forms.Label labelSharedMemory;
        private System.Windows.Forms.Label labelWholeSeries;
        private System.Windows.Forms.TextBox textBoxWholeSeries;
        private System.Windows.Forms.NumericUpDown numericUpDownMultiple;
        private System.Windows.Forms.Label labelMultiple;
        private System.Windows.Forms.Label labelResultSeries;
        private System.Windows.Forms.TextBox textBoxResultSeries;
        private System.Windows.Forms.Label labelRatio;
        private System.Windows.Forms.TextBox textBoxRatio;
        private System.Windows.Forms.GroupBox groupBox1;
    }
}
