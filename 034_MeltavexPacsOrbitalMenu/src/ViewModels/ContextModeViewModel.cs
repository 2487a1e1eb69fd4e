/*
 * Context mode's right-click logic offers a button's command to every category outside the
 * supplied MenuCategories list, except "submenus", and applies the user's checkbox toggles.
 * "Favorites" is the special case. Its capacity check uses FavoritesMaxItems, and adding or
 * removing changes the inherited InnerItems collection, capped at 8. Every other category changes
 * its own ChildrenCommands through the base helpers, and the matching inner or outer property is
 * then re-raised so bindings refresh.
 */
using Meltavex.Pacs.OrbitalMenu.Helpers;
using Meltavex.Pacs.OrbitalMenu.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Meltavex.Pacs.OrbitalMenu.ViewModels
{
    public class ContextModeViewModel : ModeViewModelBase, IModeViewModel
    {
        public ContextModeViewModel()
            : base() 
        {

        }

        /// <summary>
        /// Returns null, not an empty collection, when the right-clicked button is itself a
        /// category, so callers must check for null.
        /// </summary>
        public ObservableCollection<RightClickMenuItemData> OnButtonRightClick(RightClickData rightClickData, ObservableCollection<OrbitalMenuCommandItem> CategoryMenus, List<string> MenuCategories)
        {
            ObservableCollection<RightClickMenuItemData> items = new ObservableCollection<RightClickMenuItemData>();
            if (CategoryMenus.Contains(rightClickData.Button.CommandItem))
            {
                return null;
            }
            foreach (OrbitalMenuCommandItem i in CategoryMenus)
            {
                // "submenus" is matched without regard to case through ToLower, while the
                // MenuCategories lookup is an exact match.
                if (!MenuCategories.Contains(i.CommandIdentifier) && !i.CommandIdentifier.ToLower().Equals("submenus"))
                {
                    RightClickMenuItemData item = new RightClickMenuItemData()
                    {
                        CommandItem = i,
                        ChildCommandItem = rightClickData.Button.CommandItem,
                        IsChecked = i.ChildrenCommands.Contains(rightClickData.Button.CommandItem)
                    };
                    if (i.CommandIdentifier.Equals("Favorites"))
                    {
                        // A row is disabled only when the menu has no free position and the
                        // command isn't already checked, so a checked command can always be
                        // unchecked. Favorites measures room against FavoritesMaxItems, and every
                        // other category uses 43.
                        item.IsEnabled = !OrbitalMenuHelper.CheckMenuHasAvailablePositions(i, OrbitalMenuHelper.FavoritesMaxItems) && !item.IsChecked ? false : true;
                    }                    
                    else
                    {
                        item.IsEnabled = !OrbitalMenuHelper.CheckMenuHasAvailablePositions(i, 43) && !item.IsChecked ? false : true;
                    }
                   items.Add(item);
                }
            }
               
            return items;
        }

        public void HandleRightClickMenuCheckBoxClick(RightClickMenuItemData rightClickMenuItemData)
        {
            bool isFavorites = rightClickMenuItemData.CommandItem.CommandIdentifier.Equals("Favorites");
            // The state is flipped first. If the add then fails for lack of room, IsChecked is
            // overwritten with false, which undoes the flip. A removal always leaves it unchecked.
            rightClickMenuItemData.IsChecked = !rightClickMenuItemData.IsChecked; 
            if (rightClickMenuItemData.IsChecked)
            {
                if (isFavorites)
                {
                    rightClickMenuItemData.IsChecked = AddToFavorites(rightClickMenuItemData.ChildCommandItem);
                }
                else
                {
                    rightClickMenuItemData.IsChecked = AddToCategory(rightClickMenuItemData.CommandItem, rightClickMenuItemData.ChildCommandItem);
                }
            }
            else
            {
                if (isFavorites)
                {
                    RemoveFromFavorites(rightClickMenuItemData.ChildCommandItem);
                }
                else
                {
                    RemoveFromCategory(rightClickMenuItemData.CommandItem, rightClickMenuItemData.ChildCommandItem);
                }
            }
            // Raises the change for the whole collection property, because the edits replace slots
            // inside a collection that bindings already hold.
            if (isFavorites)
            {
                RaisePropertyChanged(() => InnerItems);
            }
            else
            {
                RaisePropertyChanged(() => OuterItems);
            }
        }

        /// <summary>
        /// Reuses the first slot whose DisplayText is null or empty, such as a placeholder left by
        /// RemoveFromFavorites. If there is none, it appends while fewer than 8 items exist. With 8
        /// items that all have text it returns false and changes nothing.
        /// </summary>
        protected bool AddToFavorites(OrbitalMenuCommandItem child)
        {
            int nextIndex = -1;
            int index = -1;
            foreach (OrbitalMenuCommandItem category in InnerItems)
            {
                index++;
                if (string.IsNullOrEmpty(category.DisplayText))
                {
                    nextIndex = index;
                    break;
                }
            }
            if (nextIndex == -1)
            {
                int maxFavorites = 8;
                if (InnerItems.Count < maxFavorites)
                {
                    InnerItems.Add(child);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                InnerItems[nextIndex] = child;
            }
            return true;
        }

        /// <summary>
        /// Does nothing if the child isn't in InnerItems. Otherwise the child's slot gets a
        /// placeholder whose identifier is the lowest number from 0 to 7 not already used as an
        /// identifier there. For example, with placeholders "0" and "1" present, the new one is
        /// "2". If all eight are taken, it falls back to "0".
        /// </summary>
        protected void RemoveFromFavorites(OrbitalMenuCommandItem child)
        {
            int currentIndex = this.InnerItems.IndexOf(child);
            int nextAvailableIndex = 0;
            if (currentIndex > -1)
            {
                if (this.InnerItems.Count > 0)
                {
                    int count = 8;
                    for (int i = 0; i < count; i++)
                    {
                        if (!this.InnerItems.Any(c => c.CommandIdentifier == i.ToString()))
                        {
                            nextAvailableIndex = i;
                            break;
                        }
                    }
                }
                InnerItems[currentIndex] = new OrbitalMenuCommandItem() { CommandIdentifier = nextAvailableIndex.ToString() };
            }
        }
    }
}
