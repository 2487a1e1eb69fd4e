using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    partial class SeriesChooserDialog
    {
        private System.Windows.Forms.MenuStrip _mainMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem _optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _stayVisibleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _undockToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _dockLeftToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _dockRightToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _dockTopToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _dockBottomToolStripMenuItem;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_components != null)
                {
                    _components.Dispose();
                }
                _Instances.Remove(this);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SeriesChooserDialog));
            this._seriesPanel = new System.Windows.Forms.Panel();
            this._mainMenuStrip = new System.Windows.Forms.MenuStrip();
            this._optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._stayVisibleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._undockToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._dockLeftToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._dockRightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._dockTopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._dockBottomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._mainMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _seriesPanel
            // 
            resources.ApplyResources(this._seriesPanel, "_seriesPanel");
            this._seriesPanel.Name = "_seriesPanel";
            // 
            // _mainMenuStrip
            // 
            resources.ApplyResources(this._mainMenuStrip, "_mainMenuStrip");
            this._mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._optionsToolStripMenuItem});
            this._mainMenuStrip.Name = "_mainMenuStrip";
            // 
            // _optionsToolStripMenuItem
            // 
            this._optionsToolStripMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._stayVisibleToolStripMenuItem,
            this._undockToolStripMenuItem,
            this._dockLeftToolStripMenuItem,
            this._dockRightToolStripMenuItem,
            this._dockTopToolStripMenuItem,
            this._dockBottomToolStripMenuItem});
            resources.ApplyResources(this._optionsToolStripMenuItem, "_optionsToolStripMenuItem");
            this._optionsToolStripMenuItem.Name = "_optionsToolStripMenuItem";
            this._optionsToolStripMenuItem.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
            // 
            // _stayVisibleToolStripMenuItem
            // 
            this._stayVisibleToolStripMenuItem.Checked = true;
            this._stayVisibleToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this._stayVisibleToolStripMenuItem.Name = "_stayVisibleToolStripMenuItem";
            resources.ApplyResources(this._stayVisibleToolStripMenuItem, "_stayVisibleToolStripMenuItem");
            this._stayVisibleToolStripMenuItem.CheckedChanged += new System.EventHandler(this._stayVisibleToolStripMenuItem_CheckedChanged);
            this._stayVisibleToolStripMenuItem.Click += new System.EventHandler(this._stayVisibleToolStripMenuItem_Click);
            // 
            // _undockToolStripMenuItem
            // 
            resources.ApplyResources(this._undockToolStripMenuItem, "_undockToolStripMenuItem");
            this._undockToolStripMenuItem.Name = "_undockToolStripMenuItem";
            this._undockToolStripMenuItem.Click += new System.EventHandler(this._undockToolStripMenuItem_Click);
            // 
            // _dockLeftToolStripMenuItem
            // 
            resources.ApplyResources(this._dockLeftToolStripMenuItem, "_dockLeftToolStripMenuItem");
            this._dockLeftToolStripMenuItem.Name = "_dockLeftToolStripMenuItem";
            this._dockLeftToolStripMenuItem.Click += new System.EventHandler(this.dockLeftToolStripMenuItem_Click);
            // 
            // _dockRightToolStripMenuItem
            // 
            resources.ApplyResources(this._dockRightToolStripMenuItem, "_dockRightToolStripMenuItem");
            this._dockRightToolStripMenuItem.Name = "_dockRightToolStripMenuItem";
            this._dockRightToolStripMenuItem.Click += new System.EventHandler(this.dockRightToolStripMenuItem_Click);
            // 
            // _dockTopToolStripMenuItem
            // 
            resources.ApplyResources(this._dockTopToolStripMenuItem, "_dockTopToolStripMenuItem");
            this._dockTopToolStripMenuItem.Name = "_dockTopToolStripMenuItem";
            this._dockTopToolStripMenuItem.Click += new System.EventHandler(this.dockTopToolStripMenuItem_Click);
            // 
            // _dockBottomToolStripMenuItem
            // 
            resources.ApplyResources(this._dockBottomToolStripMenuItem, "_dockBottomToolStripMenuItem");
            this._dockBottomToolStripMenuItem.Name = "_dockBottomToolStripMenuItem";
            this._dockBottomToolStripMenuItem.Click += new System.EventHandler(this.dockBottomToolStripMenuItem_Click);
            // 
            // SeriesChooserDialog
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._seriesPanel);
            this.Controls.Add(this._mainMenuStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MainMenuStrip = this._mainMenuStrip;
            this.Name = "SeriesChooserDialog";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SeriesChooserDialogFormClosing);
            this._mainMenuStrip.ResumeLayout(false);
            this._mainMenuStrip.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
