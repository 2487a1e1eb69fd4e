/*
 * Tool window for threshold growing, built in code by InitializeComponent. It holds a Mode group
 * of four button-style radio buttons (reset cursor, draw boundary, click seed, ROI seed), plus
 * undo, redo, OK and Cancel buttons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class ThresholdGrowingForm : ToolWindow
    {
        public ThresholdGrowingForm()
        {
            // This must run before any control field is used, since every field is assigned only
            // there.
            InitializeComponent();
        }

        private void ThresholdGrowingForm_Load(object sender, EventArgs e)
        {

        }

        private void radioButtonCursor_CheckedChanged(object sender, EventArgs e)
        {

        }

        #region Windows Form Designer generated code
        /// <summary>   
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonRedo = new System.Windows.Forms.Button();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.buttonUndo = new System.Windows.Forms.Button();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.radioButtonDraw = new System.Windows.Forms.RadioButton();
            this.radioButtonClick = new System.Windows.Forms.RadioButton();
            this.radioButtonSeed = new System.Windows.Forms.RadioButton();
            this.radioButtonCursor = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(82, 303);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(64, 20);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(12, 303);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(64, 20);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonRedo
            // 
            this.buttonRedo.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.Arrow_RedoRetry_16xLG_color;
            this.buttonRedo.Location = new System.Drawing.Point(82, 253);
            this.buttonRedo.Name = "buttonRedo";
            this.buttonRedo.Size = new System.Drawing.Size(64, 34);
            this.buttonRedo.TabIndex = 1;
            this.buttonRedo.UseVisualStyleBackColor = true;
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new System.Drawing.Point(46, -63);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(80, 17);
            this.checkBox2.TabIndex = 2;
            this.checkBox2.Text = "checkBox1";
            this.checkBox2.UseVisualStyleBackColor = true;
            // 
            // buttonUndo
            // 
            this.buttonUndo.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.Arrow_UndoRevertRestore_16xLG_color;
            this.buttonUndo.Location = new System.Drawing.Point(12, 253);
            this.buttonUndo.Name = "buttonUndo";
            this.buttonUndo.Size = new System.Drawing.Size(64, 34);
            this.buttonUndo.TabIndex = 1;
            this.buttonUndo.UseVisualStyleBackColor = true;
            // 
            // checkBox3
            // 
            this.checkBox3.AutoSize = true;
            this.checkBox3.Location = new System.Drawing.Point(-35, -63);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.Size = new System.Drawing.Size(80, 17);
            this.checkBox3.TabIndex = 2;
            this.checkBox3.Text = "checkBox1";
            this.checkBox3.UseVisualStyleBackColor = true;
            // 
            // radioButtonDraw
            // 
            this.radioButtonDraw.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonDraw.Location = new System.Drawing.Point(6, 63);
            this.radioButtonDraw.Name = "radioButtonDraw";
            this.radioButtonDraw.Size = new System.Drawing.Size(122, 38);
            this.radioButtonDraw.TabIndex = 3;
            this.radioButtonDraw.TabStop = true;
            this.radioButtonDraw.Text = "Draw Boundary";
            this.radioButtonDraw.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButtonDraw.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioButtonDraw.UseVisualStyleBackColor = true;
            // 
            // radioButtonClick
            // 
            this.radioButtonClick.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonClick.Location = new System.Drawing.Point(6, 107);
            this.radioButtonClick.Name = "radioButtonClick";
            this.radioButtonClick.Size = new System.Drawing.Size(122, 38);
            this.radioButtonClick.TabIndex = 3;
            this.radioButtonClick.TabStop = true;
            this.radioButtonClick.Text = "Click Seed";
            this.radioButtonClick.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButtonClick.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioButtonClick.UseVisualStyleBackColor = true;
            // 
            // radioButtonSeed
            // 
            this.radioButtonSeed.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonSeed.Location = new System.Drawing.Point(6, 151);
            this.radioButtonSeed.Name = "radioButtonSeed";
            this.radioButtonSeed.Size = new System.Drawing.Size(122, 38);
            this.radioButtonSeed.TabIndex = 3;
            this.radioButtonSeed.TabStop = true;
            this.radioButtonSeed.Text = "ROI Seed";
            this.radioButtonSeed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButtonSeed.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioButtonSeed.UseVisualStyleBackColor = true;
            // 
            // radioButtonCursor
            // 
            this.radioButtonCursor.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonCursor.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.Pointer_6127_ds_exp;
            this.radioButtonCursor.Location = new System.Drawing.Point(6, 19);
            this.radioButtonCursor.Name = "radioButtonCursor";
            this.radioButtonCursor.Size = new System.Drawing.Size(122, 38);
            this.radioButtonCursor.TabIndex = 3;
            this.radioButtonCursor.TabStop = true;
            this.radioButtonCursor.Text = "Reset Cursor";
            this.radioButtonCursor.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButtonCursor.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioButtonCursor.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButtonCursor);
            this.groupBox1.Controls.Add(this.radioButtonSeed);
            this.groupBox1.Controls.Add(this.radioButtonDraw);
            this.groupBox1.Controls.Add(this.radioButtonClick);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(134, 199);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Mode";
            // 
            // ThresholdGrowingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(158, 332);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.checkBox3);
            this.Controls.Add(this.checkBox2);
            this.Controls.Add(this.buttonUndo);
            this.Controls.Add(this.buttonRedo);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Name = "ThresholdGrowingForm";
            this.Text = "ThresholdGrowingForm";
            this.Load += new System.EventHandler(this.ThresholdGrowingForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components = null;

        /// <summary>   
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container is released only when disposing explicitly and when it
            // exists. The base call always runs last.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonRedo;
        private CheckBox checkBox2;
        private Button buttonUndo;
        private CheckBox checkBox3;
        /// <summary>
        /// All four mode radio buttons sit inside groupBox1, so checking one clears the others in
        /// that group.
        /// </summary>
        private RadioButton radioButtonDraw;
        private RadioButton radioButtonClick;
        private RadioButton radioButtonSeed;
        private RadioButton radioButtonCursor;
        private GroupBox groupBox1;
    }
}
