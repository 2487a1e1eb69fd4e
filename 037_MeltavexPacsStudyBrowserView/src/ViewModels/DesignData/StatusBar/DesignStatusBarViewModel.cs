using Meltavex.Pacs.StudyBrowserView.ViewModels.StatusBar;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.StatusBar
{
    /// <summary>
    /// Used for displaying sample data in design view
    /// </summary>
    public class DesignStatusBarViewModel : StatusBarViewModel
    {
        public DesignStatusBarViewModel()
        {
            // Fixed text so the status bar has visible content in the designer.
            Status = "Sample Status Bar Text";
        }
    }
}
