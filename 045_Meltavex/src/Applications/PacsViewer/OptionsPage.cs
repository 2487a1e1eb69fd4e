using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Summary description for OptionsPage.
    /// </summary>
    public class OptionsPage : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Default tab text for pages that never set Title. OptionsForm copies Title into the tab
        /// when the dialog is built, so a page must set it in its constructor or
        /// InitializeComponent.
        /// </summary>
        private string m_sTitle = Strings.R_OptionsPage0001;

        /// <summary>
        /// Creates a new options page
        /// </summary>
        public OptionsPage()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPage));
            this.SuspendLayout();
            // 
            // OptionsPage
            // 
            this.Name = "OptionsPage";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Called when the page should save its data.
        /// </summary>
        public virtual void OnSave(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Gets or sets the title of this page.
        /// </summary>
        public virtual string Title
        {
            get
            {
                return m_sTitle;
            }
            set
            {
                // Setting this after OptionsForm has built its tabs does not change the tab text.
                m_sTitle = value;
            }
        }
    }
}
