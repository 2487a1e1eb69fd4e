/*
 * A contract for a mode-specific view model that holds the inner, outer and submenu item
 * collections and handles right-click menus on buttons.
 */
using System;
using System.Collections.Generic;
using Meltavex.Pacs.OrbitalMenu.Models;
using System.Collections.ObjectModel;

namespace Meltavex.Pacs.OrbitalMenu.ViewModels
{
    public interface IModeViewModel
    {
        /// <summary>
        /// Builds the right-click menu entries for a clicked button from the given category menus
        /// and category names.
        /// </summary>
        ObservableCollection<RightClickMenuItemData> OnButtonRightClick(RightClickData rightClickData, ObservableCollection<OrbitalMenuCommandItem> CategoryMenus, List<String> MenuCategories);

        void HandleRightClickMenuCheckBoxClick(RightClickMenuItemData rightClickMenuItemData);

        ObservableCollection<OrbitalMenuCommandItem> InnerItems { get; set; }

        ObservableCollection<OrbitalMenuCommandItem> OuterItems { get; set; }

        ObservableCollection<OrbitalMenuCommandItem> SubmenuItems { get; set; }

    }
}
