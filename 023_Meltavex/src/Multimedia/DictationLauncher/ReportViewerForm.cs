using System.Windows.Forms;


namespace Meltavex.Multimedia.DictationLauncher
{
    public partial class ReportViewerForm : Form
    {
        public string URL
        {
            // Setting this starts navigation immediately; there is no getter, so the current
            // address must be read from the browser itself.
            set { theBrowser.Navigate(value); }
        }
        public ReportViewerForm()
        {
            //Important: This area is a required region by the designer
            //Must be followed by statement InitializeComponent() 
            #region Designer Initialization Method
            InitializeComponent();
            #endregion
            //End Designer Initialization Region
            //Insert Forms Code below this point
        }

    }
}
