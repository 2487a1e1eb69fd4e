/*
 * Message keys for viewer interactions: menu commands, image clicks and mouse scrolling.
 */
namespace Meltavex.Pacs.ViewerStatistics.Mediators
{
    using Meltavex.Shared.Messaging;

    public enum ViewerEventsMessages
    {
        ViewerMenuCommandSelected,
        ImageClickedAction,
        MouseScrollAction
    }
}
