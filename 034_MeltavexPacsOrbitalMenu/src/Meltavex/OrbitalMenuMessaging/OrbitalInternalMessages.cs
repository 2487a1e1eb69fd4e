/*
 * Message keys sent on the internal orbital mediator so menu parts can signal one another; the
 * command classes send MenuSelected, SubMenuSelected, RightClickMenuItemChecked,
 * ResetOrbitalPreferences and CloseContextMenuRequested.
 */
using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.Pacs.OrbitalMenu.ViewModels;

namespace Meltavex.OrbitalMenuMessaging
{
    public enum OrbitalInternalMessages
    {
        MainMenuExpanderClicked,
        KeyBoardInput,
        Searching,
        ButtonRightClick,
        RightClickMenuItemChecked,
        RightClickMenuItemUnchecked,
        RightClickMenuLoaded,
        MenuSelected,
        SubMenuSelected,
        VisualsChanged,
        ResetOrbitalPreferences,
        MouseDragCloseSubmenu,
        OnMoveOrbitalMenu,
        CloseContextMenuRequested
    };
}
