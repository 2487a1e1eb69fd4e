namespace Meltavex.Multimedia.DictationLauncher
{
    partial class ReportViewerForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportViewerForm));
            this.theBrowser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // theBrowser
            // 
            this.theBrowser.AllowWebBrowserDrop = false;
            resources.ApplyResources(this.theBrowser, "theBrowser");
            this.theBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.theBrowser.Name = "theBrowser";
            // 
            // ReportViewerForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.theBrowser);
            this.Name = "ReportViewerForm";
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.WebBrowser theBrowser;
    }
}
