using System;
using System.Text;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    partial class ImageTimeAnalysis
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageTimeAnalysis));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.numeric_R10 = new System.Windows.Forms.NumericUpDown();
            this.numeric_r1 = new System.Windows.Forms.NumericUpDown();
            this.numeric_a1 = new System.Windows.Forms.NumericUpDown();
            this.numeric_a2 = new System.Windows.Forms.NumericUpDown();
            this.numeric_m1 = new System.Windows.Forms.NumericUpDown();
            this.numeric_m2 = new System.Windows.Forms.NumericUpDown();
            this.numeric_D1 = new System.Windows.Forms.NumericUpDown();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.buttonRun = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label_TE = new System.Windows.Forms.Label();
            this.label_TR = new System.Windows.Forms.Label();
            this.label_alpha = new System.Windows.Forms.Label();
            this.textBox_TE = new System.Windows.Forms.TextBox();
            this.textBox_TR = new System.Windows.Forms.TextBox();
            this.textBox_alpha = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this._btnCreateRegion = new System.Windows.Forms.Button();
            this._btnFuseResult = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numeric_R10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numeric_r1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numeric_a1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numeric_a2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numeric_m1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numeric_m2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numeric_D1)).BeginInit();
            this.SuspendLayout();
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
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // numeric_R10
            // 
            this.numeric_R10.DecimalPlaces = 5;
            resources.ApplyResources(this.numeric_R10, "numeric_R10");
            this.numeric_R10.Name = "numeric_R10";
            this.toolTip1.SetToolTip(this.numeric_R10, resources.GetString("numeric_R10.ToolTip"));
            this.numeric_R10.Value = new decimal(new int[] {
            8,
            0,
            0,
            196608});
            // 
            // numeric_r1
            // 
            this.numeric_r1.DecimalPlaces = 5;
            resources.ApplyResources(this.numeric_r1, "numeric_r1");
            this.numeric_r1.Name = "numeric_r1";
            this.toolTip1.SetToolTip(this.numeric_r1, resources.GetString("numeric_r1.ToolTip"));
            this.numeric_r1.Value = new decimal(new int[] {
            45,
            0,
            0,
            262144});
            // 
            // numeric_a1
            // 
            this.numeric_a1.DecimalPlaces = 5;
            resources.ApplyResources(this.numeric_a1, "numeric_a1");
            this.numeric_a1.Name = "numeric_a1";
            this.toolTip1.SetToolTip(this.numeric_a1, resources.GetString("numeric_a1.ToolTip"));
            this.numeric_a1.Value = new decimal(new int[] {
            399,
            0,
            0,
            131072});
            // 
            // numeric_a2
            // 
            this.numeric_a2.DecimalPlaces = 5;
            resources.ApplyResources(this.numeric_a2, "numeric_a2");
            this.numeric_a2.Name = "numeric_a2";
            this.toolTip1.SetToolTip(this.numeric_a2, resources.GetString("numeric_a2.ToolTip"));
            this.numeric_a2.Value = new decimal(new int[] {
            478,
            0,
            0,
            131072});
            // 
            // numeric_m1
            // 
            this.numeric_m1.DecimalPlaces = 5;
            resources.ApplyResources(this.numeric_m1, "numeric_m1");
            this.numeric_m1.Name = "numeric_m1";
            this.toolTip1.SetToolTip(this.numeric_m1, resources.GetString("numeric_m1.ToolTip"));
            this.numeric_m1.Value = new decimal(new int[] {
            144,
            0,
            0,
            196608});
            // 
            // numeric_m2
            // 
            this.numeric_m2.DecimalPlaces = 5;
            resources.ApplyResources(this.numeric_m2, "numeric_m2");
            this.numeric_m2.Name = "numeric_m2";
            this.toolTip1.SetToolTip(this.numeric_m2, resources.GetString("numeric_m2.ToolTip"));
            this.numeric_m2.Value = new decimal(new int[] {
            111,
            0,
            0,
            262144});
            // 
            // numeric_D1
            // 
            this.numeric_D1.DecimalPlaces = 5;
            resources.ApplyResources(this.numeric_D1, "numeric_D1");
            this.numeric_D1.Name = "numeric_D1";
            this.toolTip1.SetToolTip(this.numeric_D1, resources.GetString("numeric_D1.ToolTip"));
            this.numeric_D1.Value = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            // 
            // buttonRun
            // 
            resources.ApplyResources(this.buttonRun, "buttonRun");
            this.buttonRun.Name = "buttonRun";
            this.buttonRun.UseVisualStyleBackColor = true;
            this.buttonRun.Click += new System.EventHandler(this.OnRunButton_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.OnCancelButton_Click);
            // 
            // label_TE
            // 
            resources.ApplyResources(this.label_TE, "label_TE");
            this.label_TE.Name = "label_TE";
            // 
            // label_TR
            // 
            resources.ApplyResources(this.label_TR, "label_TR");
            this.label_TR.Name = "label_TR";
            // 
            // label_alpha
            // 
            resources.ApplyResources(this.label_alpha, "label_alpha");
            this.label_alpha.Name = "label_alpha";
            // 
            // textBox_TE
            // 
            resources.ApplyResources(this.textBox_TE, "textBox_TE");
            this.textBox_TE.Name = "textBox_TE";
            this.textBox_TE.ReadOnly = true;
            this.toolTip1.SetToolTip(this.textBox_TE, resources.GetString("textBox_TE.ToolTip"));
            // 
            // textBox_TR
            // 
            resources.ApplyResources(this.textBox_TR, "textBox_TR");
            this.textBox_TR.Name = "textBox_TR";
            this.textBox_TR.ReadOnly = true;
            this.toolTip1.SetToolTip(this.textBox_TR, resources.GetString("textBox_TR.ToolTip"));
            // 
            // textBox_alpha
            // 
            resources.ApplyResources(this.textBox_alpha, "textBox_alpha");
            this.textBox_alpha.Name = "textBox_alpha";
            this.textBox_alpha.ReadOnly = true;
            this.toolTip1.SetToolTip(this.textBox_alpha, resources.GetString("textBox_alpha.ToolTip"));
            // 
            // _btnCreateRegion
            // 
            resources.ApplyResources(this._btnCreateRegion, "_btnCreateRegion");
            this._btnCreateRegion.Name = "_btnCreateRegion";
            this._btnCreateRegion.UseVisualStyleBackColor = true;
            this._btnCreateRegion.Click += new System.EventHandler(this._btnCreateRegion_Click);
            // 
            // _btnFuseResult
            // 
            resources.ApplyResources(this._btnFuseResult, "_btnFuseResult");
            this._btnFuseResult.Name = "_btnFuseResult";
            this._btnFuseResult.UseVisualStyleBackColor = true;
            this._btnFuseResult.Click += new System.EventHandler(this._btnFuseResult_Click);
            // 
            // ImageTimeAnalysis
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._btnFuseResult);
            this.Controls.Add(this._btnCreateRegion);
            this.Controls.Add(this.textBox_alpha);
            this.Controls.Add(this.textBox_TR);
            this.Controls.Add(this.textBox_TE);
            this.Controls.Add(this.label_alpha);
            this.Controls.Add(this.label_TR);
            this.Controls.Add(this.label_TE);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonRun);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.numeric_D1);
            this.Controls.Add(this.numeric_m2);
            this.Controls.Add(this.numeric_m1);
            this.Controls.Add(this.numeric_a2);
            this.Controls.Add(this.numeric_a1);
            this.Controls.Add(this.numeric_r1);
            this.Controls.Add(this.numeric_R10);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "ImageTimeAnalysis";
            this.Load += new System.EventHandler(this.ImageTimeAnalysis_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numeric_R10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numeric_r1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numeric_a1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numeric_a2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numeric_m1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numeric_m2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numeric_D1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown numeric_R10;
        private System.Windows.Forms.NumericUpDown numeric_r1;
        private System.Windows.Forms.NumericUpDown numeric_a1;
        private System.Windows.Forms.NumericUpDown numeric_a2;
        private System.Windows.Forms.NumericUpDown numeric_m1;
        private System.Windows.Forms.NumericUpDown numeric_m2;
        private System.Windows.Forms.NumericUpDown numeric_D1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button buttonRun;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label label_TE;
        private System.Windows.Forms.Label label_TR;
        private System.Windows.Forms.Label label_alpha;
        private System.Windows.Forms.TextBox textBox_TE;
        private System.Windows.Forms.TextBox textBox_TR;
        private System.Windows.Forms.TextBox textBox_alpha;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button _btnCreateRegion;
        private System.Windows.Forms.Button _btnFuseResult;
    }
}
