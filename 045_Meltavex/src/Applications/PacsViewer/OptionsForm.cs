/*
 * Builds the viewer's options dialog as a tab control with one page for each settings category,
 * and commits the pages when OK is pressed. The constructor decides which pages exist and puts
 * each one in its own tab, in list order. It keeps that list so OnOk can call each page's OnSave
 * in the same order. A page stops the dialog from closing by setting Cancel on the shared event
 * arguments, and the dialog then stays open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;

using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.DocumentServices;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Common;
using Meltavex.Pacs.WPFCommon;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Summary description for OptionsForm.
    /// </summary>
    public class OptionsForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Pages in tab order. OnOk saves them in this same order, so adding a page here both shows
        /// it and saves it.
        /// </summary>
        private List<OptionsPage> m_optionPages;
        private System.Windows.Forms.Button m_btnCancel;
        private System.Windows.Forms.Button m_btnOK;
        private System.Windows.Forms.TabControl m_tabControl;
        private System.ComponentModel.Container components = null;

        public OptionsForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Create new page for each category
            m_optionPages = new List<OptionsPage>();
            m_optionPages.Add(new OptionsPageGeneral());

            // In CD mode only the general page is offered. Every other category is built only
            // outside that mode.
            if (!App.Instance.IsCdMode)
            {
                m_optionPages.Add(new OptionsPageKeyboardShortcuts());
                m_optionPages.Add(new OptionsPageMouse());
                m_optionPages.Add(new OptionsPageContextMenu());
                m_optionPages.Add(new OptionsPageWinLevelAdjustments());

                // The labels page is added only when a primary archive is available at the moment
                // the dialog is constructed.
                if (App.Instance.DataSources.IsPrimaryArchiveAvailable)
                {
                    m_optionPages.Add(new OptionsPageLabels());
                }

                m_optionPages.Add(new OptionsPageLexicon());
                m_optionPages.Add(new OptionsPagePlugins());
                m_optionPages.Add(new OptionsPageDataSources());
            }

            foreach (OptionsPage page in m_optionPages)
            {
                TabPage tabPage = new TabPage(page.Title);
                page.Dock = DockStyle.Fill;
                tabPage.Controls.Add(page);
                m_tabControl.TabPages.Add(tabPage);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnOK = new System.Windows.Forms.Button();
            this.m_tabControl = new System.Windows.Forms.TabControl();
            this.SuspendLayout();
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Name = "m_btnCancel";
            // 
            // m_btnOK
            // 
            resources.ApplyResources(this.m_btnOK, "m_btnOK");
            this.m_btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.Click += new System.EventHandler(this.OnOk);
            // 
            // m_tabControl
            // 
            resources.ApplyResources(this.m_tabControl, "m_tabControl");
            this.m_tabControl.Name = "m_tabControl";
            this.m_tabControl.SelectedIndex = 0;
            // 
            // OptionsForm
            // 
            this.AcceptButton = this.m_btnOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_btnCancel;
            this.ControlBox = false;
            this.Controls.Add(this.m_tabControl);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.OnLoad);
            this.ResumeLayout(false);

        }
        #endregion

        private void OnLoad(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// The OK button already carries DialogResult.OK, so the form closes after this handler
        /// unless a page cancels.
        /// </summary>
        private void OnOk(object sender, EventArgs e)
        {
            //Call on Save for each options page
            System.ComponentModel.CancelEventArgs cancelArgs = new System.ComponentModel.CancelEventArgs();
            foreach (OptionsPage page in m_optionPages)
            {
                page.OnSave(this, cancelArgs);
                // Stops at the first page that cancels, so the pages after it are not saved, while
                // the pages before it have already saved. Resetting DialogResult to None keeps the
                // dialog open so the user can correct the input.
                if (cancelArgs.Cancel)
                {
                    this.DialogResult = System.Windows.Forms.DialogResult.None;
                    return;
                }
            }
        }

    }
}
