/*
 * Provides a WinForms panel for choosing a vessel label, either typed free text or one of eight
 * fixed radio labels, and reports the user's action through the Ok, Cancelled and Deleted events.
 * The Ok button, Return in the text box and checking or unchecking a fixed radio button all raise
 * Ok, after which the host calls GetSelected to read the label. Hosts can preload the text through
 * the TextBox property before the control loads.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class VesselLabelingControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        private Button ok_button;
        private Button cancel_button;
        private RadioButton radioButton_lm;
        private TextBox textBox1;
        private RadioButton radioButton_textBox;
        private RadioButton radioButton_lcx;
        private RadioButton radioButton_lad;
        private RadioButton radioButton_ldiag;
        private RadioButton radioButton_lpda;
        private RadioButton radioButton_rca;
        private RadioButton radioButton_rpda;
        private RadioButton radioButton_rdaig;
        private Button delete_button;

        #region Construction

        public VesselLabelingControl()
        {
            InitializeComponent();
        }

        #endregion
        #region Event Management

        public event EventHandler Cancelled;
        public event EventHandler Ok;
        public event EventHandler Deleted;

        /// <summary>
        /// Skips raising the event when no handler is attached, as OnCancelled and OnDeleted do.
        /// </summary>
        protected virtual void OnOK()
        {
            if (Ok != null)
            {
                Ok(this, new EventArgs());
            }
        }

        protected virtual void OnCancelled()
        {
            if (Cancelled != null)
            {
                Cancelled(this, new EventArgs());
            }
        }

        protected virtual void OnDeleted()
        {
            if (Deleted != null)
            {
                Deleted(this, new EventArgs());
            }
        }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            //If there is already a text in the box, select the entire text in the text box
            textBox1.Select();
            // Selecting all preloaded text means the first keystroke replaces it rather than
            // appending to it.
            textBox1.SelectAll();
        }

        public string TextBox
        {
            get
            {
                return textBox1.Text;
            }
            set
            {
                textBox1.Text = value;
            }
        }
        private void cancel_button_Click(object sender, EventArgs e)
        {
            OnCancelled();
        }

        private void ok_button_Click(object sender, EventArgs e)
        {
            OnOK();
        }
        /// <summary>
        /// Radio buttons in one container uncheck each other, so at most one branch below applies;
        /// with the free-text button checked the typed text is used. If nothing is checked the
        /// result is an empty string.
        /// </summary>
        public string GetSelected()
        {
            string selected = "";
            if (radioButton_textBox.Checked)
            {
                selected = textBox1.Text;
            }

            if (radioButton_lad.Checked)
            {
                selected = radioButton_lad.Text;
            }
            else if (radioButton_lm.Checked)
            {
                selected = radioButton_lm.Text;
            }
            else if (radioButton_lcx.Checked)
            {
                selected = radioButton_lcx.Text;
            }
            else if (radioButton_lpda.Checked)
            {
                selected = radioButton_lpda.Text;
            }
            else if (radioButton_ldiag.Checked)
            {
                selected = radioButton_ldiag.Text;
            }
            else if (radioButton_rpda.Checked)
            {
                selected = radioButton_rpda.Text;
            }
            else if (radioButton_rca.Checked)
            {
                selected = radioButton_rca.Text;
            }
            else if (radioButton_rdaig.Checked)
            {
                selected = radioButton_rdaig.Text;
            }
            // Writes the chosen label back into the box. For example, with LCX checked this
            // returns "LCX" and the box then shows "LCX".
            textBox1.Text = selected;
            return selected;
        }
        /// <summary>
        /// CheckedChanged fires both when a button clears and when one sets, so moving from one
        /// fixed label to another raises Ok twice.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            OnOK();
        }
        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return triggers Ok; other keys edit the text normally.
            if (e.KeyCode == Keys.Return)
            {
                OnOK();
            }
        }
        private void delete_button_Click(object sender, EventArgs e)
        {
            OnDeleted();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The free-text radio starts checked and has no CheckedChanged handler, so choosing it
        /// never raises Ok by itself.
        /// </summary>
        private void InitializeComponent()
        {
            this.ok_button = new System.Windows.Forms.Button();
            this.cancel_button = new System.Windows.Forms.Button();
            this.radioButton_lm = new System.Windows.Forms.RadioButton();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.radioButton_textBox = new System.Windows.Forms.RadioButton();
            this.radioButton_lcx = new System.Windows.Forms.RadioButton();
            this.radioButton_lad = new System.Windows.Forms.RadioButton();
            this.radioButton_ldiag = new System.Windows.Forms.RadioButton();
            this.radioButton_lpda = new System.Windows.Forms.RadioButton();
            this.radioButton_rca = new System.Windows.Forms.RadioButton();
            this.radioButton_rpda = new System.Windows.Forms.RadioButton();
            this.radioButton_rdaig = new System.Windows.Forms.RadioButton();
            this.delete_button = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ok_button
            // 
            this.ok_button.Location = new System.Drawing.Point(39, 178);
            this.ok_button.Margin = new System.Windows.Forms.Padding(4);
            this.ok_button.Name = "ok_button";
            this.ok_button.Size = new System.Drawing.Size(105, 28);
            this.ok_button.TabIndex = 0;
            this.ok_button.Text = "Ok";
            this.ok_button.UseVisualStyleBackColor = true;
            this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
            // 
            // cancel_button
            // 
            this.cancel_button.Location = new System.Drawing.Point(152, 178);
            this.cancel_button.Margin = new System.Windows.Forms.Padding(4);
            this.cancel_button.Name = "cancel_button";
            this.cancel_button.Size = new System.Drawing.Size(105, 28);
            this.cancel_button.TabIndex = 1;
            this.cancel_button.Text = "Cancel";
            this.cancel_button.UseVisualStyleBackColor = true;
            this.cancel_button.Click += new System.EventHandler(this.cancel_button_Click);
            // 
            // radioButton_lm
            // 
            this.radioButton_lm.AutoSize = true;
            this.radioButton_lm.Location = new System.Drawing.Point(16, 37);
            this.radioButton_lm.Margin = new System.Windows.Forms.Padding(4);
            this.radioButton_lm.Name = "radioButton_lm";
            this.radioButton_lm.Size = new System.Drawing.Size(48, 21);
            this.radioButton_lm.TabIndex = 2;
            this.radioButton_lm.Text = "LM";
            this.radioButton_lm.UseVisualStyleBackColor = true;
            this.radioButton_lm.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(39, 5);
            this.textBox1.Margin = new System.Windows.Forms.Padding(4);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(193, 22);
            this.textBox1.TabIndex = 3;
            this.textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyDown);
            // 
            // radioButton_textBox
            // 
            this.radioButton_textBox.AutoSize = true;
            this.radioButton_textBox.Checked = true;
            this.radioButton_textBox.Location = new System.Drawing.Point(16, 9);
            this.radioButton_textBox.Margin = new System.Windows.Forms.Padding(4);
            this.radioButton_textBox.Name = "radioButton_textBox";
            this.radioButton_textBox.Size = new System.Drawing.Size(17, 16);
            this.radioButton_textBox.TabIndex = 4;
            this.radioButton_textBox.TabStop = true;
            this.radioButton_textBox.UseVisualStyleBackColor = true;
            // 
            // radioButton_lcx
            // 
            this.radioButton_lcx.AutoSize = true;
            this.radioButton_lcx.Location = new System.Drawing.Point(16, 65);
            this.radioButton_lcx.Margin = new System.Windows.Forms.Padding(4);
            this.radioButton_lcx.Name = "radioButton_lcx";
            this.radioButton_lcx.Size = new System.Drawing.Size(55, 21);
            this.radioButton_lcx.TabIndex = 5;
            this.radioButton_lcx.Text = "LCX";
            this.radioButton_lcx.UseVisualStyleBackColor = true;
            this.radioButton_lcx.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton_lad
            // 
            this.radioButton_lad.AutoSize = true;
            this.radioButton_lad.Location = new System.Drawing.Point(16, 94);
            this.radioButton_lad.Margin = new System.Windows.Forms.Padding(4);
            this.radioButton_lad.Name = "radioButton_lad";
            this.radioButton_lad.Size = new System.Drawing.Size(56, 21);
            this.radioButton_lad.TabIndex = 6;
            this.radioButton_lad.Text = "LAD";
            this.radioButton_lad.UseVisualStyleBackColor = true;
            this.radioButton_lad.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton_ldiag
            // 
            this.radioButton_ldiag.AutoSize = true;
            this.radioButton_ldiag.Location = new System.Drawing.Point(16, 122);
            this.radioButton_ldiag.Margin = new System.Windows.Forms.Padding(4);
            this.radioButton_ldiag.Name = "radioButton_ldiag";
            this.radioButton_ldiag.Size = new System.Drawing.Size(66, 21);
            this.radioButton_ldiag.TabIndex = 7;
            this.radioButton_ldiag.Text = "LDiag";
            this.radioButton_ldiag.UseVisualStyleBackColor = true;
            this.radioButton_ldiag.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton_lpda
            // 
            this.radioButton_lpda.AutoSize = true;
            this.radioButton_lpda.Location = new System.Drawing.Point(16, 150);
            this.radioButton_lpda.Margin = new System.Windows.Forms.Padding(4);
            this.radioButton_lpda.Name = "radioButton_lpda";
            this.radioButton_lpda.Size = new System.Drawing.Size(65, 21);
            this.radioButton_lpda.TabIndex = 8;
            this.radioButton_lpda.Text = "LPDA";
            this.radioButton_lpda.UseVisualStyleBackColor = true;
            this.radioButton_lpda.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton_rca
            // 
            this.radioButton_rca.AutoSize = true;
            this.radioButton_rca.Location = new System.Drawing.Point(125, 37);
            this.radioButton_rca.Margin = new System.Windows.Forms.Padding(4);
            this.radioButton_rca.Name = "radioButton_rca";
            this.radioButton_rca.Size = new System.Drawing.Size(57, 21);
            this.radioButton_rca.TabIndex = 9;
            this.radioButton_rca.Text = "RCA";
            this.radioButton_rca.UseVisualStyleBackColor = true;
            this.radioButton_rca.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton_rpda
            // 
            this.radioButton_rpda.AutoSize = true;
            this.radioButton_rpda.Location = new System.Drawing.Point(125, 65);
            this.radioButton_rpda.Margin = new System.Windows.Forms.Padding(4);
            this.radioButton_rpda.Name = "radioButton_rpda";
            this.radioButton_rpda.Size = new System.Drawing.Size(67, 21);
            this.radioButton_rpda.TabIndex = 10;
            this.radioButton_rpda.Text = "RPDA";
            this.radioButton_rpda.UseVisualStyleBackColor = true;
            this.radioButton_rpda.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton_rdaig
            // 
            this.radioButton_rdaig.AutoSize = true;
            this.radioButton_rdaig.Location = new System.Drawing.Point(125, 94);
            this.radioButton_rdaig.Margin = new System.Windows.Forms.Padding(4);
            this.radioButton_rdaig.Name = "radioButton_rdaig";
            this.radioButton_rdaig.Size = new System.Drawing.Size(68, 21);
            this.radioButton_rdaig.TabIndex = 11;
            this.radioButton_rdaig.Text = "RDiag";
            this.radioButton_rdaig.UseVisualStyleBackColor = true;
            this.radioButton_rdaig.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // delete_button
            // 
            this.delete_button.Location = new System.Drawing.Point(265, 178);
            this.delete_button.Margin = new System.Windows.Forms.Padding(4);
            this.delete_button.Name = "delete_button";
            this.delete_button.Size = new System.Drawing.Size(105, 28);
            this.delete_button.TabIndex = 12;
            this.delete_button.Text = "Delete Vessel";
            this.delete_button.UseVisualStyleBackColor = true;
            this.delete_button.Click += new System.EventHandler(this.delete_button_Click);
            // 
            // VesselLabelingControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.delete_button);
            this.Controls.Add(this.radioButton_rdaig);
            this.Controls.Add(this.radioButton_rpda);
            this.Controls.Add(this.radioButton_rca);
            this.Controls.Add(this.radioButton_lpda);
            this.Controls.Add(this.radioButton_ldiag);
            this.Controls.Add(this.radioButton_lad);
            this.Controls.Add(this.radioButton_lcx);
            this.Controls.Add(this.radioButton_textBox);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.radioButton_lm);
            this.Controls.Add(this.cancel_button);
            this.Controls.Add(this.ok_button);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "VesselLabelingControl";
            this.Size = new System.Drawing.Size(380, 219);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
