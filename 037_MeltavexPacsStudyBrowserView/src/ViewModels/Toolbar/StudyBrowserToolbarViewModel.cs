/*
 * Default toolbar variant: each item gets only the shared toolbar setup, using the command data
 * and icon helpers and its position index.
 */
using Meltavex.Pacs.WPFCommon.Models;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Toolbar
{
    public class StudyBrowserToolbarViewModel : BaseToolbarViewModel
    {
        protected override void SetupCommandData(CommandItem commandItem, int index)
        {
            commandItem.SetupForUseInToolbar(CommanDataHelper, IconHelper, index);
        }
    }
}
