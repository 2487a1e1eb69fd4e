using Meltavex.Pacs.StudyBrowserView.ViewModels.Menu;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Menu
{
    /// <summary>
    /// Used for displaying sample data in designed view
    /// </summary>
    public class DesignSettingsMenuViewModel : SettingsMenuViewModel
    {
        /// <summary>
        /// Adds nothing, so the designer shows what the base constructor builds.
        /// </summary>
        public DesignSettingsMenuViewModel()
        {
            
        }
    }
}
