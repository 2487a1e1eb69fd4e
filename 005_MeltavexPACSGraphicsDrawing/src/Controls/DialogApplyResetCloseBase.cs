/*
 * Provides a base dialog form with Apply, Reset and Close buttons under a protected ContentPanel
 * that derived dialogs fill. Button clicks go through the protected OnDialog methods, which raise
 * the matching events and update the buttons' enabled state. Derived classes call OnDialogChanged
 * when the user edits something, which re-enables both Apply and Reset.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class DialogApplyResetCloseBase : System.Windows.Forms.Form
    {
        public event EventHandler DialogChanged;
        public event EventHandler DialogApply;
        public event EventHandler DialogReset;

        public DialogApplyResetCloseBase()
            : base()
        {
            InitializeComponent();
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            // At runtime Apply and Reset are hidden if nobody has subscribed by the time the form
            // loads, so handlers must be attached before the dialog is shown.
            if (!DesignMode)
            {
                if (DialogApply == null)
                    ButtonApply.Hide();
                if (DialogReset == null)
                    ButtonReset.Hide();
            }
        }

        protected void OnDialogChanged()
        {
            if (this.DialogChanged != null)
                this.DialogChanged(this, new EventArgs());
            this.ButtonApply.Enabled = true;
            this.ButtonReset.Enabled = true;
        }

        protected void OnDialogApply()
        {
            if (this.DialogApply != null)
                this.DialogApply(this, new EventArgs());
            this.ButtonApply.Enabled = true;
        }

        protected void OnDialogReset()
        {
            if (this.DialogReset != null)
                this.DialogReset(this, new EventArgs());
            // After a reset there is nothing left to reset until the next change, so only Reset is
            // disabled.
            this.ButtonApply.Enabled = true;
            this.ButtonReset.Enabled = false;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogApplyResetCloseBase));
            this.ButtonApply = new System.Windows.Forms.Button();
            this.ButtonClose = new System.Windows.Forms.Button();
            this.ButtonReset = new System.Windows.Forms.Button();
            this.ContentPanel = new System.Windows.Forms.TableLayoutPanel();
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            System.Windows.Forms.Panel panel1 = new System.Windows.Forms.Panel();
            tableLayoutPanel1.SuspendLayout();
            panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(panel1, 0, 1);
            tableLayoutPanel1.Controls.Add(this.ContentPanel, 0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.Controls.Add(this.ButtonApply);
            panel1.Controls.Add(this.ButtonClose);
            panel1.Controls.Add(this.ButtonReset);
            panel1.Name = "panel1";
            // 
            // ButtonApply
            // 
            resources.ApplyResources(this.ButtonApply, "ButtonApply");
            this.ButtonApply.Name = "ButtonApply";
            this.ButtonApply.UseVisualStyleBackColor = true;
            this.ButtonApply.Click += new System.EventHandler(this.ButtonApply_Click);
            // 
            // ButtonClose
            // 
            resources.ApplyResources(this.ButtonClose, "ButtonClose");
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.UseVisualStyleBackColor = true;
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            // 
            // ButtonReset
            // 
            resources.ApplyResources(this.ButtonReset, "ButtonReset");
            this.ButtonReset.Name = "ButtonReset";
            this.ButtonReset.UseVisualStyleBackColor = true;
            this.ButtonReset.Click += new System.EventHandler(this.ButtonReset_Click);
            // 
            // ContentPanel
            // 
            resources.ApplyResources(this.ContentPanel, "ContentPanel");
            this.ContentPanel.Name = "ContentPanel";
            // 
            // DialogApplyResetCloseBase
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(tableLayoutPanel1);
            this.Name = "DialogApplyResetCloseBase";
            this.TopMost = true;
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Button ButtonClose;
        private Button ButtonReset;
        private Button ButtonApply;
        /// <summary>
        /// Derived dialogs put their controls here; it sits in the top row of the layout, with the
        /// button panel in the row below.
        /// </summary>
        protected TableLayoutPanel ContentPanel;
        #region Button Handlers

        private void ButtonApply_Click(object sender, EventArgs e)
        {
            OnDialogApply();
        }

        private void ButtonReset_Click(object sender, EventArgs e)
        {
            OnDialogReset();
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            // A modal dialog ends its modal loop when DialogResult is set, while a modeless one
            // must be closed explicitly.
            if (Modal)
                DialogResult = DialogResult.OK;
            else
                Close();
        }
        #endregion


    }
}
