namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
    partial class ECGMeasurementControl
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
            this._VHR_Label = new Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer.MeasurementLabel();
            this._AHR_Label = new Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer.MeasurementLabel();
            this._BP_Label = new Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer.MeasurementLabel();
            this._PAxis_Label = new Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer.MeasurementLabel();
            this._QRSAxis_Label = new Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer.MeasurementLabel();
            this._TAxis_Label = new Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer.MeasurementLabel();
            this._RR_Label = new Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer.MeasurementLabel();
            this._PR_Label = new Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer.MeasurementLabel();
            this._PP_Label = new Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer.MeasurementLabel();
            this._QRS_Label = new Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer.MeasurementLabel();
            this._QT_Label = new Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer.MeasurementLabel();
            this._QTc_Label = new Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer.MeasurementLabel();
            this._P_Label = new Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer.MeasurementLabel();
            this._editButton = new System.Windows.Forms.Button();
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
            this.tableLayoutPanel1.Controls.Add(this._VHR_Label, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._AHR_Label, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._BP_Label, 0, 2);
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
            this.tableLayoutPanel1.Controls.Add(this._editButton, 1, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(245, 68);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // _VHR_Label
            // 
            this._VHR_Label.AutoSize = true;
            this._VHR_Label.Dock = System.Windows.Forms.DockStyle.Left;
            this._VHR_Label.Location = new System.Drawing.Point(3, 0);
            this._VHR_Label.MeasurementModel = null;
            this._VHR_Label.Name = "_VHR_Label";
            this._VHR_Label.Size = new System.Drawing.Size(35, 13);
            this._VHR_Label.TabIndex = 0;
            this._VHR_Label.Text = "label1";
            this._VHR_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _AHR_Label
            // 
            this._AHR_Label.AutoSize = true;
            this._AHR_Label.Dock = System.Windows.Forms.DockStyle.Left;
            this._AHR_Label.Location = new System.Drawing.Point(3, 13);
            this._AHR_Label.MeasurementModel = null;
            this._AHR_Label.Name = "_AHR_Label";
            this._AHR_Label.Size = new System.Drawing.Size(35, 13);
            this._AHR_Label.TabIndex = 0;
            this._AHR_Label.Text = "label1";
            this._AHR_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _BP_Label
            // 
            this._BP_Label.AutoSize = true;
            this._BP_Label.Dock = System.Windows.Forms.DockStyle.Left;
            this._BP_Label.Location = new System.Drawing.Point(3, 26);
            this._BP_Label.MeasurementModel = null;
            this._BP_Label.Name = "_BP_Label";
            this._BP_Label.Size = new System.Drawing.Size(35, 13);
            this._BP_Label.TabIndex = 0;
            this._BP_Label.Text = "label1";
            this._BP_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _PAxis_Label
            // 
            this._PAxis_Label.AutoSize = true;
            this._PAxis_Label.Dock = System.Windows.Forms.DockStyle.Left;
            this._PAxis_Label.Location = new System.Drawing.Point(44, 0);
            this._PAxis_Label.MeasurementModel = null;
            this._PAxis_Label.Name = "_PAxis_Label";
            this._PAxis_Label.Size = new System.Drawing.Size(71, 13);
            this._PAxis_Label.TabIndex = 0;
            this._PAxis_Label.Text = "_PAxis_Label";
            this._PAxis_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _QRSAxis_Label
            // 
            this._QRSAxis_Label.AutoSize = true;
            this._QRSAxis_Label.Dock = System.Windows.Forms.DockStyle.Left;
            this._QRSAxis_Label.Location = new System.Drawing.Point(44, 13);
            this._QRSAxis_Label.MeasurementModel = null;
            this._QRSAxis_Label.Name = "_QRSAxis_Label";
            this._QRSAxis_Label.Size = new System.Drawing.Size(35, 13);
            this._QRSAxis_Label.TabIndex = 0;
            this._QRSAxis_Label.Text = "label1";
            this._QRSAxis_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _TAxis_Label
            // 
            this._TAxis_Label.AutoSize = true;
            this._TAxis_Label.Dock = System.Windows.Forms.DockStyle.Left;
            this._TAxis_Label.Location = new System.Drawing.Point(44, 26);
            this._TAxis_Label.MeasurementModel = null;
            this._TAxis_Label.Name = "_TAxis_Label";
            this._TAxis_Label.Size = new System.Drawing.Size(35, 13);
            this._TAxis_Label.TabIndex = 0;
            this._TAxis_Label.Text = "label1";
            this._TAxis_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _RR_Label
            // 
            this._RR_Label.AutoSize = true;
            this._RR_Label.Dock = System.Windows.Forms.DockStyle.Left;
            this._RR_Label.Location = new System.Drawing.Point(125, 0);
            this._RR_Label.MeasurementModel = null;
            this._RR_Label.Name = "_RR_Label";
            this._RR_Label.Size = new System.Drawing.Size(35, 13);
            this._RR_Label.TabIndex = 0;
            this._RR_Label.Text = "label1";
            this._RR_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _PR_Label
            // 
            this._PR_Label.AutoSize = true;
            this._PR_Label.Dock = System.Windows.Forms.DockStyle.Left;
            this._PR_Label.Location = new System.Drawing.Point(125, 13);
            this._PR_Label.MeasurementModel = null;
            this._PR_Label.Name = "_PR_Label";
            this._PR_Label.Size = new System.Drawing.Size(35, 13);
            this._PR_Label.TabIndex = 0;
            this._PR_Label.Text = "label1";
            this._PR_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _PP_Label
            // 
            this._PP_Label.AutoSize = true;
            this._PP_Label.Dock = System.Windows.Forms.DockStyle.Left;
            this._PP_Label.Location = new System.Drawing.Point(125, 26);
            this._PP_Label.MeasurementModel = null;
            this._PP_Label.Name = "_PP_Label";
            this._PP_Label.Size = new System.Drawing.Size(35, 13);
            this._PP_Label.TabIndex = 0;
            this._PP_Label.Text = "label1";
            this._PP_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _QRS_Label
            // 
            this._QRS_Label.AutoSize = true;
            this._QRS_Label.Dock = System.Windows.Forms.DockStyle.Left;
            this._QRS_Label.Location = new System.Drawing.Point(166, 0);
            this._QRS_Label.MeasurementModel = null;
            this._QRS_Label.Name = "_QRS_Label";
            this._QRS_Label.Size = new System.Drawing.Size(35, 13);
            this._QRS_Label.TabIndex = 0;
            this._QRS_Label.Text = "label1";
            this._QRS_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _QT_Label
            // 
            this._QT_Label.AutoSize = true;
            this._QT_Label.Dock = System.Windows.Forms.DockStyle.Left;
            this._QT_Label.Location = new System.Drawing.Point(166, 13);
            this._QT_Label.MeasurementModel = null;
            this._QT_Label.Name = "_QT_Label";
            this._QT_Label.Size = new System.Drawing.Size(35, 13);
            this._QT_Label.TabIndex = 0;
            this._QT_Label.Text = "label1";
            this._QT_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _QTc_Label
            // 
            this._QTc_Label.AutoSize = true;
            this._QTc_Label.Dock = System.Windows.Forms.DockStyle.Left;
            this._QTc_Label.Location = new System.Drawing.Point(166, 26);
            this._QTc_Label.MeasurementModel = null;
            this._QTc_Label.Name = "_QTc_Label";
            this._QTc_Label.Size = new System.Drawing.Size(35, 13);
            this._QTc_Label.TabIndex = 0;
            this._QTc_Label.Text = "label1";
            this._QTc_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _P_Label
            // 
            this._P_Label.AutoSize = true;
            this._P_Label.Dock = System.Windows.Forms.DockStyle.Left;
            this._P_Label.Location = new System.Drawing.Point(207, 0);
            this._P_Label.MeasurementModel = null;
            this._P_Label.Name = "_P_Label";
            this._P_Label.Size = new System.Drawing.Size(35, 13);
            this._P_Label.TabIndex = 0;
            this._P_Label.Text = "label1";
            this._P_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _editButton
            // 
            this._editButton.Location = new System.Drawing.Point(44, 42);
            this._editButton.Name = "_editButton";
            this._editButton.Size = new System.Drawing.Size(75, 23);
            this._editButton.TabIndex = 1;
            this._editButton.Text = "edit";
            this._editButton.UseVisualStyleBackColor = true;
            this._editButton.Click += new System.EventHandler(this._editButton_Click);
            // 
            // ECGMeasurementControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ECGMeasurementControl";
            this.Size = new System.Drawing.Size(245, 68);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private MeasurementLabel _AHR_Label;
        private MeasurementLabel _P_Label;
        private MeasurementLabel _QRS_Label;
        private MeasurementLabel _VHR_Label;
        private MeasurementLabel _PAxis_Label;
        private MeasurementLabel _RR_Label;
        private MeasurementLabel _BP_Label;
        private MeasurementLabel _QRSAxis_Label;
        private MeasurementLabel _TAxis_Label;
        private MeasurementLabel _PR_Label;
        private MeasurementLabel _QT_Label;
        private MeasurementLabel _QTc_Label;
        private MeasurementLabel _PP_Label;
        private System.Windows.Forms.Button _editButton;

    }
}
