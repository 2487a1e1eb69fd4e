/*
 * Message keys for notifications coming into the orbital menu: loaded items and preferences,
 * checked items, disabled commands, and mode or modality changes.
 */
using System.Windows;
using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.Pacs.OrbitalMenu.ViewModels;
using Meltavex.ViewerMessaging;

namespace Meltavex.ViewerMessaging
{
    public enum OrbitalIncomingMessages
    {
        ViewerMenuItemsLoaded,
        OrbitalMenuPreferencesLoadedEvent,
        MenuItemChecked,
        OnLoadDisabledCommands,
        OnModeChanged,
        OnModalityChanged,
        OnLoadDefaultPreferences
    };
}
