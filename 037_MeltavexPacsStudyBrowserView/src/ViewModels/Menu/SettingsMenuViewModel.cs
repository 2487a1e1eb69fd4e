/*
 * An empty view model whose only constructor sets nothing.
 */
namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Menu
{
    public class SettingsMenuViewModel
    {
        public SettingsMenuViewModel()
        {
        }
    }
}
