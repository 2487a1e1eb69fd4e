#pragma warning disable CA2213
namespace Meltavex.Applications.PacsViewer
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this._toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this._panelStudyBrowserWillGoHere = new System.Windows.Forms.Panel();
            this._statusBar = new System.Windows.Forms.StatusBar();
            this._timerPopup = new System.Windows.Forms.Timer(this.components);
            this._animationImageList = new System.Windows.Forms.ImageList(this.components);
            this._toolStripContainer1.ContentPanel.SuspendLayout();
            this._toolStripContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _toolStripContainer1.ContentPanel
            // 
            resources.ApplyResources(this._toolStripContainer1.ContentPanel, "_toolStripContainer1.ContentPanel");
            this._toolStripContainer1.ContentPanel.Controls.Add(this._panelStudyBrowserWillGoHere);
            this._toolStripContainer1.ContentPanel.Controls.Add(this._statusBar);
            resources.ApplyResources(this._toolStripContainer1, "_toolStripContainer1");
            this._toolStripContainer1.Name = "_toolStripContainer1";
            // 
            // _panelStudyBrowserWillGoHere
            // 
            resources.ApplyResources(this._panelStudyBrowserWillGoHere, "_panelStudyBrowserWillGoHere");
            this._panelStudyBrowserWillGoHere.Name = "_panelStudyBrowserWillGoHere";
            // 
            // _statusBar
            // 
            resources.ApplyResources(this._statusBar, "_statusBar");
            this._statusBar.Name = "_statusBar";
            // 
            // _timerPopup
            // 
            this._timerPopup.Interval = 400;
            this._timerPopup.Tick += new System.EventHandler(this.OnTimerPopupTick);
            // 
            // _animationImageList
            // 
            this._animationImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_animationImageList.ImageStream")));
            this._animationImageList.TransparentColor = System.Drawing.Color.Transparent;
            this._animationImageList.Images.SetKeyName(0, "");
            this._animationImageList.Images.SetKeyName(1, "");
            this._animationImageList.Images.SetKeyName(2, "");
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._toolStripContainer1);
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.LocationChanged += new System.EventHandler(this.OnLocationChanged);
            this.SizeChanged += new System.EventHandler(this.OnSizeChanged);
            this._toolStripContainer1.ContentPanel.ResumeLayout(false);
            this._toolStripContainer1.ResumeLayout(false);
            this._toolStripContainer1.PerformLayout();
            this.ResumeLayout(false);

        }

    }
}
