namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    partial class PercentBodyFat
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.TotalVolumeTxt = new System.Windows.Forms.TextBox();
            this.lblTotalVolume = new System.Windows.Forms.Label();
            this.lblTissueVolume = new System.Windows.Forms.Label();
            this.lblPercentage = new System.Windows.Forms.Label();
            this.TissueVolumeTxt = new System.Windows.Forms.TextBox();
            this.PercentBodyFatTxt = new System.Windows.Forms.TextBox();
            this.lblTissueRange = new System.Windows.Forms.Label();
            this.toLbl = new System.Windows.Forms.Label();
            this.TissueTypeCbx = new System.Windows.Forms.ComboBox();
            this.PredefinedTissueLbl = new System.Windows.Forms.Label();
            this.RangeFromTbx = new System.Windows.Forms.NumericUpDown();
            this.RangeToTbx = new System.Windows.Forms.NumericUpDown();
            this.btnClose = new System.Windows.Forms.Button();
            this.progressBarCalculator = new System.Windows.Forms.ProgressBar();
            this.btnCalculate = new System.Windows.Forms.Button();
            this.lblBodyRange = new System.Windows.Forms.Label();
            this.bodyToTbx = new System.Windows.Forms.NumericUpDown();
            this.bodyFromTbx = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.lblIgnoreRange = new System.Windows.Forms.Label();
            this.errorFromTbx = new System.Windows.Forms.NumericUpDown();
            this.errorToTbx = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.tbxBodyColor = new System.Windows.Forms.TextBox();
            this.tbxTissueColor = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tbxTotalMass = new System.Windows.Forms.TextBox();
            this.tbxTissueMass = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbxPercentMass = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this._worker = new System.ComponentModel.BackgroundWorker();
            this.cbxMedianFilter = new System.Windows.Forms.CheckBox();
            this.rdbSchneider = new System.Windows.Forms.RadioButton();
            this.rdbBeam = new System.Windows.Forms.RadioButton();
            this.colorBandShapeBinderBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.rdbWater = new System.Windows.Forms.RadioButton();
            this.cbxVisceralSub = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.RangeFromTbx)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RangeToTbx)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bodyToTbx)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bodyFromTbx)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorFromTbx)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorToTbx)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorBandShapeBinderBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // TotalVolumeTxt
            // 
            this.TotalVolumeTxt.Location = new System.Drawing.Point(163, 245);
            this.TotalVolumeTxt.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.TotalVolumeTxt.Name = "TotalVolumeTxt";
            this.TotalVolumeTxt.ReadOnly = true;
            this.TotalVolumeTxt.Size = new System.Drawing.Size(56, 22);
            this.TotalVolumeTxt.TabIndex = 1;
            // 
            // lblTotalVolume
            // 
            this.lblTotalVolume.AutoSize = true;
            this.lblTotalVolume.Location = new System.Drawing.Point(12, 248);
            this.lblTotalVolume.Name = "lblTotalVolume";
            this.lblTotalVolume.Size = new System.Drawing.Size(95, 17);
            this.lblTotalVolume.TabIndex = 2;
            this.lblTotalVolume.Text = "Body Volume:";
            // 
            // lblTissueVolume
            // 
            this.lblTissueVolume.AutoSize = true;
            this.lblTissueVolume.Location = new System.Drawing.Point(12, 306);
            this.lblTissueVolume.Name = "lblTissueVolume";
            this.lblTissueVolume.Size = new System.Drawing.Size(105, 17);
            this.lblTissueVolume.TabIndex = 3;
            this.lblTissueVolume.Text = "Tissue Volume:";
            // 
            // lblPercentage
            // 
            this.lblPercentage.AutoSize = true;
            this.lblPercentage.Location = new System.Drawing.Point(12, 369);
            this.lblPercentage.Name = "lblPercentage";
            this.lblPercentage.Size = new System.Drawing.Size(131, 17);
            this.lblPercentage.TabIndex = 4;
            this.lblPercentage.Text = "Percent by Volume:";
            // 
            // TissueVolumeTxt
            // 
            this.TissueVolumeTxt.Location = new System.Drawing.Point(163, 303);
            this.TissueVolumeTxt.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.TissueVolumeTxt.Name = "TissueVolumeTxt";
            this.TissueVolumeTxt.ReadOnly = true;
            this.TissueVolumeTxt.Size = new System.Drawing.Size(56, 22);
            this.TissueVolumeTxt.TabIndex = 5;
            // 
            // PercentBodyFatTxt
            // 
            this.PercentBodyFatTxt.Location = new System.Drawing.Point(163, 366);
            this.PercentBodyFatTxt.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.PercentBodyFatTxt.Name = "PercentBodyFatTxt";
            this.PercentBodyFatTxt.ReadOnly = true;
            this.PercentBodyFatTxt.Size = new System.Drawing.Size(56, 22);
            this.PercentBodyFatTxt.TabIndex = 6;
            // 
            // lblTissueRange
            // 
            this.lblTissueRange.AutoSize = true;
            this.lblTissueRange.Location = new System.Drawing.Point(12, 89);
            this.lblTissueRange.Name = "lblTissueRange";
            this.lblTissueRange.Size = new System.Drawing.Size(217, 17);
            this.lblTissueRange.TabIndex = 7;
            this.lblTissueRange.Text = "Tissue Range (Hounsfield Units):";
            // 
            // toLbl
            // 
            this.toLbl.AutoSize = true;
            this.toLbl.Location = new System.Drawing.Point(347, 89);
            this.toLbl.Name = "toLbl";
            this.toLbl.Size = new System.Drawing.Size(20, 17);
            this.toLbl.TabIndex = 10;
            this.toLbl.Text = "to";
            // 
            // TissueTypeCbx
            // 
            this.TissueTypeCbx.DisplayMember = "Name";
            this.TissueTypeCbx.FormattingEnabled = true;
            this.TissueTypeCbx.Location = new System.Drawing.Point(260, 41);
            this.TissueTypeCbx.Margin = new System.Windows.Forms.Padding(4);
            this.TissueTypeCbx.Name = "TissueTypeCbx";
            this.TissueTypeCbx.Size = new System.Drawing.Size(193, 24);
            this.TissueTypeCbx.TabIndex = 11;
            this.TissueTypeCbx.ValueMember = "HFType";
            this.TissueTypeCbx.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // PredefinedTissueLbl
            // 
            this.PredefinedTissueLbl.AutoSize = true;
            this.PredefinedTissueLbl.Location = new System.Drawing.Point(12, 44);
            this.PredefinedTissueLbl.Name = "PredefinedTissueLbl";
            this.PredefinedTissueLbl.Size = new System.Drawing.Size(117, 17);
            this.PredefinedTissueLbl.TabIndex = 7;
            this.PredefinedTissueLbl.Text = "Predifined tissue:";
            // 
            // RangeFromTbx
            // 
            this.RangeFromTbx.DecimalPlaces = 1;
            this.RangeFromTbx.Location = new System.Drawing.Point(260, 87);
            this.RangeFromTbx.Margin = new System.Windows.Forms.Padding(4);
            this.RangeFromTbx.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.RangeFromTbx.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.RangeFromTbx.Name = "RangeFromTbx";
            this.RangeFromTbx.Size = new System.Drawing.Size(80, 22);
            this.RangeFromTbx.TabIndex = 12;
            this.RangeFromTbx.ThousandsSeparator = true;
            this.RangeFromTbx.ValueChanged += new System.EventHandler(this.RangeFromTbx_ValueChanged);
            // 
            // RangeToTbx
            // 
            this.RangeToTbx.DecimalPlaces = 1;
            this.RangeToTbx.Location = new System.Drawing.Point(373, 87);
            this.RangeToTbx.Margin = new System.Windows.Forms.Padding(4);
            this.RangeToTbx.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.RangeToTbx.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.RangeToTbx.Name = "RangeToTbx";
            this.RangeToTbx.Size = new System.Drawing.Size(80, 22);
            this.RangeToTbx.TabIndex = 12;
            this.RangeToTbx.ThousandsSeparator = true;
            this.RangeToTbx.ValueChanged += new System.EventHandler(this.RangeToTbx_ValueChanged);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Location = new System.Drawing.Point(348, 451);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(100, 41);
            this.btnClose.TabIndex = 14;
            this.btnClose.Text = Strings.Close;
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // progressBarCalculator
            // 
            this.progressBarCalculator.Location = new System.Drawing.Point(19, 461);
            this.progressBarCalculator.Name = "progressBarCalculator";
            this.progressBarCalculator.Size = new System.Drawing.Size(134, 23);
            this.progressBarCalculator.TabIndex = 16;
            // 
            // btnCalculate
            // 
            this.btnCalculate.Location = new System.Drawing.Point(181, 451);
            this.btnCalculate.Name = "btnCalculate";
            this.btnCalculate.Size = new System.Drawing.Size(100, 41);
            this.btnCalculate.TabIndex = 15;
            this.btnCalculate.Text = Strings.Calculate;
            this.btnCalculate.UseVisualStyleBackColor = true;
            this.btnCalculate.Click += new System.EventHandler(this.btnRecalculate_Click);
            // 
            // lblBodyRange
            // 
            this.lblBodyRange.AutoSize = true;
            this.lblBodyRange.Location = new System.Drawing.Point(12, 142);
            this.lblBodyRange.Name = "lblBodyRange";
            this.lblBodyRange.Size = new System.Drawing.Size(207, 17);
            this.lblBodyRange.TabIndex = 17;
            this.lblBodyRange.Text = "Body Range (Hounsfield Units):";
            // 
            // bodyToTbx
            // 
            this.bodyToTbx.DecimalPlaces = 1;
            this.bodyToTbx.Location = new System.Drawing.Point(371, 140);
            this.bodyToTbx.Margin = new System.Windows.Forms.Padding(4);
            this.bodyToTbx.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.bodyToTbx.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.bodyToTbx.Name = "bodyToTbx";
            this.bodyToTbx.Size = new System.Drawing.Size(80, 22);
            this.bodyToTbx.TabIndex = 20;
            this.bodyToTbx.ThousandsSeparator = true;
            this.bodyToTbx.ValueChanged += new System.EventHandler(this.bodyToTbx_ValueChanged);
            // 
            // bodyFromTbx
            // 
            this.bodyFromTbx.DecimalPlaces = 1;
            this.bodyFromTbx.Location = new System.Drawing.Point(258, 140);
            this.bodyFromTbx.Margin = new System.Windows.Forms.Padding(4);
            this.bodyFromTbx.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.bodyFromTbx.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.bodyFromTbx.Name = "bodyFromTbx";
            this.bodyFromTbx.Size = new System.Drawing.Size(80, 22);
            this.bodyFromTbx.TabIndex = 19;
            this.bodyFromTbx.ThousandsSeparator = true;
            this.bodyFromTbx.ValueChanged += new System.EventHandler(this.bodyFromTbx_ValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(345, 142);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(20, 17);
            this.label2.TabIndex = 18;
            this.label2.Text = "to";
            // 
            // lblIgnoreRange
            // 
            this.lblIgnoreRange.AutoSize = true;
            this.lblIgnoreRange.Location = new System.Drawing.Point(12, 195);
            this.lblIgnoreRange.Name = "lblIgnoreRange";
            this.lblIgnoreRange.Size = new System.Drawing.Size(215, 17);
            this.lblIgnoreRange.TabIndex = 21;
            this.lblIgnoreRange.Text = "Ignore Range (Hounsfield Units):";
            // 
            // errorFromTbx
            // 
            this.errorFromTbx.DecimalPlaces = 1;
            this.errorFromTbx.Location = new System.Drawing.Point(260, 193);
            this.errorFromTbx.Margin = new System.Windows.Forms.Padding(4);
            this.errorFromTbx.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.errorFromTbx.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.errorFromTbx.Name = "errorFromTbx";
            this.errorFromTbx.Size = new System.Drawing.Size(80, 22);
            this.errorFromTbx.TabIndex = 22;
            this.errorFromTbx.ThousandsSeparator = true;
            this.errorFromTbx.ValueChanged += new System.EventHandler(this.errorFromTbx_ValueChanged);
            // 
            // errorToTbx
            // 
            this.errorToTbx.DecimalPlaces = 1;
            this.errorToTbx.Location = new System.Drawing.Point(373, 193);
            this.errorToTbx.Margin = new System.Windows.Forms.Padding(4);
            this.errorToTbx.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.errorToTbx.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.errorToTbx.Name = "errorToTbx";
            this.errorToTbx.Size = new System.Drawing.Size(80, 22);
            this.errorToTbx.TabIndex = 23;
            this.errorToTbx.ThousandsSeparator = true;
            this.errorToTbx.ValueChanged += new System.EventHandler(this.errorToTbx_ValueChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(349, 195);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(20, 17);
            this.label4.TabIndex = 24;
            this.label4.Text = "to";
            // 
            // tbxBodyColor
            // 
            this.tbxBodyColor.BackColor = System.Drawing.Color.LightGreen;
            this.tbxBodyColor.Location = new System.Drawing.Point(225, 140);
            this.tbxBodyColor.Name = "tbxBodyColor";
            this.tbxBodyColor.ReadOnly = true;
            this.tbxBodyColor.Size = new System.Drawing.Size(20, 22);
            this.tbxBodyColor.TabIndex = 25;
            // 
            // tbxTissueColor
            // 
            this.tbxTissueColor.BackColor = System.Drawing.Color.LightSkyBlue;
            this.tbxTissueColor.Location = new System.Drawing.Point(225, 86);
            this.tbxTissueColor.Name = "tbxTissueColor";
            this.tbxTissueColor.ReadOnly = true;
            this.tbxTissueColor.Size = new System.Drawing.Size(20, 22);
            this.tbxTissueColor.TabIndex = 26;
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.Color.Tomato;
            this.textBox1.Location = new System.Drawing.Point(225, 193);
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(20, 22);
            this.textBox1.TabIndex = 27;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(276, 250);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 17);
            this.label1.TabIndex = 28;
            this.label1.Text = "Est. Mass:";
            // 
            // tbxTotalMass
            // 
            this.tbxTotalMass.Location = new System.Drawing.Point(373, 245);
            this.tbxTotalMass.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tbxTotalMass.Name = "tbxTotalMass";
            this.tbxTotalMass.ReadOnly = true;
            this.tbxTotalMass.Size = new System.Drawing.Size(56, 22);
            this.tbxTotalMass.TabIndex = 29;
            // 
            // tbxTissueMass
            // 
            this.tbxTissueMass.Location = new System.Drawing.Point(373, 301);
            this.tbxTissueMass.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tbxTissueMass.Name = "tbxTissueMass";
            this.tbxTissueMass.ReadOnly = true;
            this.tbxTissueMass.Size = new System.Drawing.Size(56, 22);
            this.tbxTissueMass.TabIndex = 31;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(276, 306);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(73, 17);
            this.label3.TabIndex = 30;
            this.label3.Text = "Est. Mass:";
            // 
            // tbxPercentMass
            // 
            this.tbxPercentMass.Location = new System.Drawing.Point(373, 361);
            this.tbxPercentMass.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tbxPercentMass.Name = "tbxPercentMass";
            this.tbxPercentMass.ReadOnly = true;
            this.tbxPercentMass.Size = new System.Drawing.Size(56, 22);
            this.tbxPercentMass.TabIndex = 33;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(276, 366);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(92, 17);
            this.label5.TabIndex = 32;
            this.label5.Text = "Est. by Mass:";
            // 
            // _worker
            // 
            this._worker.WorkerReportsProgress = true;
            this._worker.WorkerSupportsCancellation = true;
            this._worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            this._worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            this._worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            // 
            // cbxMedianFilter
            // 
            this.cbxMedianFilter.AutoSize = true;
            this.cbxMedianFilter.Location = new System.Drawing.Point(20, 405);
            this.cbxMedianFilter.Name = "cbxMedianFilter";
            this.cbxMedianFilter.Size = new System.Drawing.Size(111, 21);
            this.cbxMedianFilter.TabIndex = 34;
            this.cbxMedianFilter.Text = "Median Filter";
            this.cbxMedianFilter.UseVisualStyleBackColor = true;
            // 
            // rdbSchneider
            // 
            this.rdbSchneider.AutoSize = true;
            this.rdbSchneider.Location = new System.Drawing.Point(20, 508);
            this.rdbSchneider.Name = "rdbSchneider";
            this.rdbSchneider.Size = new System.Drawing.Size(93, 21);
            this.rdbSchneider.TabIndex = 35;
            this.rdbSchneider.Text = "Schneider";
            this.rdbSchneider.UseVisualStyleBackColor = true;
            // 
            // rdbBeam
            // 
            this.rdbBeam.AutoSize = true;
            this.rdbBeam.Checked = true;
            this.rdbBeam.Location = new System.Drawing.Point(163, 508);
            this.rdbBeam.Name = "rdbBeam";
            this.rdbBeam.Size = new System.Drawing.Size(65, 21);
            this.rdbBeam.TabIndex = 36;
            this.rdbBeam.TabStop = true;
            this.rdbBeam.Text = "Beam";
            this.rdbBeam.UseVisualStyleBackColor = true;
            // 
            // colorBandShapeBinderBindingSource
            // 
            this.colorBandShapeBinderBindingSource.DataSource = typeof(ColorBandShapeBinder);
            // 
            // rdbWater
            // 
            this.rdbWater.AutoSize = true;
            this.rdbWater.Enabled = false;
            this.rdbWater.Location = new System.Drawing.Point(300, 508);
            this.rdbWater.Name = "rdbWater";
            this.rdbWater.Size = new System.Drawing.Size(67, 21);
            this.rdbWater.TabIndex = 37;
            this.rdbWater.Text = "Water";
            this.rdbWater.UseVisualStyleBackColor = true;
            // 
            // cbxVisceralSub
            // 
            this.cbxVisceralSub.AutoSize = true;
            this.cbxVisceralSub.Location = new System.Drawing.Point(160, 405);
            this.cbxVisceralSub.Name = "cbxVisceralSub";
            this.cbxVisceralSub.Size = new System.Drawing.Size(269, 21);
            this.cbxVisceralSub.TabIndex = 38;
            this.cbxVisceralSub.Text = "Separate Visceral from Subcutaneous";
            this.cbxVisceralSub.UseVisualStyleBackColor = true;
            // 
            // PercentBodyFat
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(460, 540);
            this.Controls.Add(this.cbxVisceralSub);
            this.Controls.Add(this.rdbWater);
            this.Controls.Add(this.rdbBeam);
            this.Controls.Add(this.rdbSchneider);
            this.Controls.Add(this.cbxMedianFilter);
            this.Controls.Add(this.tbxPercentMass);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.tbxTissueMass);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tbxTotalMass);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.tbxTissueColor);
            this.Controls.Add(this.tbxBodyColor);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.errorToTbx);
            this.Controls.Add(this.errorFromTbx);
            this.Controls.Add(this.lblIgnoreRange);
            this.Controls.Add(this.bodyToTbx);
            this.Controls.Add(this.bodyFromTbx);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblBodyRange);
            this.Controls.Add(this.progressBarCalculator);
            this.Controls.Add(this.btnCalculate);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.RangeToTbx);
            this.Controls.Add(this.RangeFromTbx);
            this.Controls.Add(this.TissueTypeCbx);
            this.Controls.Add(this.toLbl);
            this.Controls.Add(this.PredefinedTissueLbl);
            this.Controls.Add(this.lblTissueRange);
            this.Controls.Add(this.PercentBodyFatTxt);
            this.Controls.Add(this.TissueVolumeTxt);
            this.Controls.Add(this.lblPercentage);
            this.Controls.Add(this.lblTissueVolume);
            this.Controls.Add(this.lblTotalVolume);
            this.Controls.Add(this.TotalVolumeTxt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MaximizeBox = false;
            this.Name = "PercentBodyFat";
            this.Text = "Body Tissue Calculator";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.RangeFromTbx)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RangeToTbx)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bodyToTbx)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bodyFromTbx)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorFromTbx)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorToTbx)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorBandShapeBinderBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.TextBox TotalVolumeTxt;
        private System.Windows.Forms.Label lblTotalVolume;
        private System.Windows.Forms.Label lblTissueVolume;
        private System.Windows.Forms.Label lblPercentage;
        private System.Windows.Forms.TextBox TissueVolumeTxt;
        private System.Windows.Forms.TextBox PercentBodyFatTxt;
        private System.Windows.Forms.Label lblTissueRange;
        private System.Windows.Forms.Label toLbl;
        private System.Windows.Forms.ComboBox TissueTypeCbx;
        private System.Windows.Forms.Label PredefinedTissueLbl;
        private System.Windows.Forms.BindingSource colorBandShapeBinderBindingSource;
        private System.Windows.Forms.NumericUpDown RangeFromTbx;
        private System.Windows.Forms.NumericUpDown RangeToTbx;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.ProgressBar progressBarCalculator;
        private System.Windows.Forms.Button btnCalculate;
        private System.Windows.Forms.Label lblBodyRange;
        private System.Windows.Forms.NumericUpDown bodyToTbx;
        private System.Windows.Forms.NumericUpDown bodyFromTbx;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblIgnoreRange;
        private System.Windows.Forms.NumericUpDown errorFromTbx;
        private System.Windows.Forms.NumericUpDown errorToTbx;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbxBodyColor;
        private System.Windows.Forms.TextBox tbxTissueColor;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbxTotalMass;
        private System.Windows.Forms.TextBox tbxTissueMass;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbxPercentMass;
        private System.Windows.Forms.Label label5;
        private System.ComponentModel.BackgroundWorker _worker;
        private System.Windows.Forms.CheckBox cbxMedianFilter;
        private System.Windows.Forms.RadioButton rdbSchneider;
        private System.Windows.Forms.RadioButton rdbBeam;
        private System.Windows.Forms.RadioButton rdbWater;
        private System.Windows.Forms.CheckBox cbxVisceralSub;
    }
}
