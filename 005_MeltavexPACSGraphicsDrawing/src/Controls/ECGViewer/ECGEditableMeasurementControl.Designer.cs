namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    
    partial class ECGEditableMeasurementControl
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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._diastolic_Label = new EditableMeasurement();
            this._VHR_Label = new EditableMeasurement();
            this._AHR_Label = new EditableMeasurement();
            this._systolic_Label = new EditableMeasurement();
            this._PAxis_Label = new EditableMeasurement();
            this._QRSAxis_Label = new EditableMeasurement();
            this._TAxis_Label = new EditableMeasurement();
            this._RR_Label = new EditableMeasurement();
            this._PR_Label = new EditableMeasurement();
            this._PP_Label = new EditableMeasurement();
            this._QRS_Label = new EditableMeasurement();
            this._QT_Label = new EditableMeasurement();
            this._QTc_Label = new EditableMeasurement();
            this._P_Label = new EditableMeasurement();
            this._Cancel_Button = new System.Windows.Forms.Button();
            this._OK_Button = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 5;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this._diastolic_Label, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this._VHR_Label, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._AHR_Label, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._systolic_Label, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._PAxis_Label, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this._QRSAxis_Label, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this._TAxis_Label, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this._RR_Label, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this._PR_Label, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this._PP_Label, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this._QRS_Label, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this._QT_Label, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this._QTc_Label, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this._P_Label, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this._Cancel_Button, 4, 3);
            this.tableLayoutPanel1.Controls.Add(this._OK_Button, 3, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(795, 96);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // _diastolic_Label
            // 
            this._diastolic_Label.AutoSize = true;
            this._diastolic_Label.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._diastolic_Label.Dock = System.Windows.Forms.DockStyle.Right;
            this._diastolic_Label.Location = new System.Drawing.Point(3, 75);
            this._diastolic_Label.MeasurementModel = null;
            this._diastolic_Label.Name = "_diastolic_Label";
            this._diastolic_Label.Size = new System.Drawing.Size(153, 18);
            this._diastolic_Label.TabIndex = 2;
            // 
            // _VHR_Label
            // 
            this._VHR_Label.AutoSize = true;
            this._VHR_Label.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._VHR_Label.Dock = System.Windows.Forms.DockStyle.Right;
            this._VHR_Label.Location = new System.Drawing.Point(3, 3);
            this._VHR_Label.MeasurementModel = null;
            this._VHR_Label.Name = "_VHR_Label";
            this._VHR_Label.Size = new System.Drawing.Size(153, 18);
            this._VHR_Label.TabIndex = 0;
            // 
            // _AHR_Label
            // 
            this._AHR_Label.AutoSize = true;
            this._AHR_Label.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._AHR_Label.Dock = System.Windows.Forms.DockStyle.Right;
            this._AHR_Label.Location = new System.Drawing.Point(3, 27);
            this._AHR_Label.MeasurementModel = null;
            this._AHR_Label.Name = "_AHR_Label";
            this._AHR_Label.Size = new System.Drawing.Size(153, 18);
            this._AHR_Label.TabIndex = 0;
            // 
            // _systolic_Label
            // 
            this._systolic_Label.AutoSize = true;
            this._systolic_Label.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._systolic_Label.Dock = System.Windows.Forms.DockStyle.Right;
            this._systolic_Label.Location = new System.Drawing.Point(3, 51);
            this._systolic_Label.MeasurementModel = null;
            this._systolic_Label.Name = "_systolic_Label";
            this._systolic_Label.Size = new System.Drawing.Size(153, 18);
            this._systolic_Label.TabIndex = 0;
            // 
            // _PAxis_Label
            // 
            this._PAxis_Label.AutoSize = true;
            this._PAxis_Label.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._PAxis_Label.Dock = System.Windows.Forms.DockStyle.Right;
            this._PAxis_Label.Location = new System.Drawing.Point(162, 3);
            this._PAxis_Label.MeasurementModel = null;
            this._PAxis_Label.Name = "_PAxis_Label";
            this._PAxis_Label.Size = new System.Drawing.Size(153, 18);
            this._PAxis_Label.TabIndex = 0;
            // 
            // _QRSAxis_Label
            // 
            this._QRSAxis_Label.AutoSize = true;
            this._QRSAxis_Label.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._QRSAxis_Label.Dock = System.Windows.Forms.DockStyle.Right;
            this._QRSAxis_Label.Location = new System.Drawing.Point(162, 27);
            this._QRSAxis_Label.MeasurementModel = null;
            this._QRSAxis_Label.Name = "_QRSAxis_Label";
            this._QRSAxis_Label.Size = new System.Drawing.Size(153, 18);
            this._QRSAxis_Label.TabIndex = 0;
            // 
            // _TAxis_Label
            // 
            this._TAxis_Label.AutoSize = true;
            this._TAxis_Label.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TAxis_Label.Dock = System.Windows.Forms.DockStyle.Right;
            this._TAxis_Label.Location = new System.Drawing.Point(162, 51);
            this._TAxis_Label.MeasurementModel = null;
            this._TAxis_Label.Name = "_TAxis_Label";
            this._TAxis_Label.Size = new System.Drawing.Size(153, 18);
            this._TAxis_Label.TabIndex = 0;
            // 
            // _RR_Label
            // 
            this._RR_Label.AutoSize = true;
            this._RR_Label.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._RR_Label.Dock = System.Windows.Forms.DockStyle.Right;
            this._RR_Label.Location = new System.Drawing.Point(321, 3);
            this._RR_Label.MeasurementModel = null;
            this._RR_Label.Name = "_RR_Label";
            this._RR_Label.Size = new System.Drawing.Size(153, 18);
            this._RR_Label.TabIndex = 0;
            // 
            // _PR_Label
            // 
            this._PR_Label.AutoSize = true;
            this._PR_Label.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._PR_Label.Dock = System.Windows.Forms.DockStyle.Right;
            this._PR_Label.Location = new System.Drawing.Point(321, 27);
            this._PR_Label.MeasurementModel = null;
            this._PR_Label.Name = "_PR_Label";
            this._PR_Label.Size = new System.Drawing.Size(153, 18);
            this._PR_Label.TabIndex = 0;
            // 
            // _PP_Label
            // 
            this._PP_Label.AutoSize = true;
            this._PP_Label.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._PP_Label.Dock = System.Windows.Forms.DockStyle.Right;
            this._PP_Label.Location = new System.Drawing.Point(321, 51);
            this._PP_Label.MeasurementModel = null;
            this._PP_Label.Name = "_PP_Label";
            this._PP_Label.Size = new System.Drawing.Size(153, 18);
            this._PP_Label.TabIndex = 0;
            // 
            // _QRS_Label
            // 
            this._QRS_Label.AutoSize = true;
            this._QRS_Label.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._QRS_Label.Dock = System.Windows.Forms.DockStyle.Right;
            this._QRS_Label.Location = new System.Drawing.Point(480, 3);
            this._QRS_Label.MeasurementModel = null;
            this._QRS_Label.Name = "_QRS_Label";
            this._QRS_Label.Size = new System.Drawing.Size(153, 18);
            this._QRS_Label.TabIndex = 0;
            // 
            // _QT_Label
            // 
            this._QT_Label.AutoSize = true;
            this._QT_Label.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._QT_Label.Dock = System.Windows.Forms.DockStyle.Right;
            this._QT_Label.Location = new System.Drawing.Point(480, 27);
            this._QT_Label.MeasurementModel = null;
            this._QT_Label.Name = "_QT_Label";
            this._QT_Label.Size = new System.Drawing.Size(153, 18);
            this._QT_Label.TabIndex = 0;
            // 
            // _QTc_Label
            // 
            this._QTc_Label.AutoSize = true;
            this._QTc_Label.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._QTc_Label.Dock = System.Windows.Forms.DockStyle.Right;
            this._QTc_Label.Location = new System.Drawing.Point(480, 51);
            this._QTc_Label.MeasurementModel = null;
            this._QTc_Label.Name = "_QTc_Label";
            this._QTc_Label.Size = new System.Drawing.Size(153, 18);
            this._QTc_Label.TabIndex = 0;
            // 
            // _P_Label
            // 
            this._P_Label.AutoSize = true;
            this._P_Label.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._P_Label.Dock = System.Windows.Forms.DockStyle.Right;
            this._P_Label.Location = new System.Drawing.Point(639, 3);
            this._P_Label.MeasurementModel = null;
            this._P_Label.Name = "_P_Label";
            this._P_Label.Size = new System.Drawing.Size(153, 18);
            this._P_Label.TabIndex = 0;
            // 
            // _Cancel_Button
            // 
            this._Cancel_Button.Location = new System.Drawing.Point(636, 72);
            this._Cancel_Button.Margin = new System.Windows.Forms.Padding(0);
            this._Cancel_Button.Name = "_Cancel_Button";
            this._Cancel_Button.Size = new System.Drawing.Size(75, 24);
            this._Cancel_Button.TabIndex = 1;
            this._Cancel_Button.Text = "edit";
            this._Cancel_Button.UseVisualStyleBackColor = true;
            this._Cancel_Button.Click += new System.EventHandler(this._CancelButton_Click);
            // 
            // _OK_Button
            // 
            this._OK_Button.Location = new System.Drawing.Point(477, 72);
            this._OK_Button.Margin = new System.Windows.Forms.Padding(0);
            this._OK_Button.Name = "_OK_Button";
            this._OK_Button.Size = new System.Drawing.Size(75, 24);
            this._OK_Button.TabIndex = 3;
            this._OK_Button.Text = "edit";
            this._OK_Button.UseVisualStyleBackColor = true;
            this._OK_Button.Click += new System.EventHandler(this._OK_Button_Click);
            // 
            // ECGEditableMeasurementControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ECGEditableMeasurementControl";
            this.Size = new System.Drawing.Size(795, 96);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private TableLayoutPanel tableLayoutPanel1;
        private EditableMeasurement _AHR_Label;
        private EditableMeasurement _P_Label;
        private EditableMeasurement _QRS_Label;
        private EditableMeasurement _VHR_Label;
        private EditableMeasurement _PAxis_Label;
        private EditableMeasurement _RR_Label;
        private EditableMeasurement _systolic_Label;
        public EventHandler DoneEditing;
        private EditableMeasurement _diastolic_Label;
        private Button _Cancel_Button;
        private EditableMeasurement _QRSAxis_Label;
        private EditableMeasurement _TAxis_Label;
        private EditableMeasurement _PR_Label;
        private EditableMeasurement _QT_Label;
        private EditableMeasurement _QTc_Label;
        private EditableMeasurement _PP_Label;
        private Button _OK_Button;
        public System.Collections.Generic.List<EditableMeasurement> EditableMeasurements = new System.Collections.Generic.List<EditableMeasurement>();
    }
}
