/*
 * Toolbar variant that sets items up like the default toolbar, then uses the classic icon for each
 * command identifier at size 48.
 */
using Meltavex.Pacs.WPFCommon.Models;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Toolbar
{
    public class ClassicStudyBrowserToolbarViewModel : BaseToolbarViewModel
    {
        protected override void SetupCommandData(CommandItem commandItem, int index)
        {
            commandItem.SetupForUseInToolbar(CommanDataHelper, IconHelper, index);
            // This is assigned after the shared setup, so it replaces any BitmapSource that setup
            // sets.
            commandItem.BitmapSource = ClassicIconHelper.FindIconResource(commandItem.CommandIdentifier, 48);
        }
    }
}
