/*
 * Palette mode's right-click logic lists only the categories named in MenuCategories for a
 * button's command, which is the opposite of context mode's filter. It toggles membership through
 * the base class's position-keeping add and remove. There is no Favorites special case, so every
 * category uses the capacity of 43. After each toggle, OuterItems is re-raised.
 */
using Meltavex.Pacs.OrbitalMenu.Helpers;
using Meltavex.Pacs.OrbitalMenu.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Meltavex.Pacs.OrbitalMenu.ViewModels
{
    public class PaletteModeViewModel : ModeViewModelBase, IModeViewModel
    {
        public PaletteModeViewModel()
            : base()
        {

        }

        public ObservableCollection<RightClickMenuItemData> OnButtonRightClick(RightClickData rightClickData, ObservableCollection<OrbitalMenuCommandItem> CategoryMenus, List<string> MenuCategories)
        {
            ObservableCollection<RightClickMenuItemData> items = new ObservableCollection<RightClickMenuItemData>();
            if (CategoryMenus.Contains(rightClickData.Button.CommandItem))
            {
                // Returns null when the right-clicked button is a category itself, so callers must
                // handle null separately from an empty list.
                return null;
            }
            foreach (OrbitalMenuCommandItem i in CategoryMenus)
            {
                if (MenuCategories.Contains(i.CommandIdentifier))
                {
                    RightClickMenuItemData item = new RightClickMenuItemData()
                    { 
                        CommandItem = i, 
                        ChildCommandItem = rightClickData.Button.CommandItem, 
                        IsChecked = i.ChildrenCommands.Contains(rightClickData.Button.CommandItem)
                    };
                    // A row is disabled only when the category has no free position among 43 and
                    // the command isn't already a child, which keeps checked rows available for
                    // unchecking.
                    item.IsEnabled = !OrbitalMenuHelper.CheckMenuHasAvailablePositions(i, 43) && !item.IsChecked ? false : true;
                    items.Add(item);
                }
            }
               
            return items;
        }

        public void HandleRightClickMenuCheckBoxClick(RightClickMenuItemData rightClickMenuItemData)
        {
            // Flips the state before acting, and a failed add resets it to false, so the checkbox
            // reflects what was actually stored.
            rightClickMenuItemData.IsChecked = !rightClickMenuItemData.IsChecked; 
            if (rightClickMenuItemData.IsChecked)
            {
                rightClickMenuItemData.IsChecked = AddToCategory(rightClickMenuItemData.CommandItem, rightClickMenuItemData.ChildCommandItem);
            }
            else
            {
                RemoveFromCategory(rightClickMenuItemData.CommandItem, rightClickMenuItemData.ChildCommandItem);
            }
            RaisePropertyChanged(() => OuterItems);
        }
    }
}
