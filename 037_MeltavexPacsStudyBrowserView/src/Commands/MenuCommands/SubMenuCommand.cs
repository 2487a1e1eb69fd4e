/*
 * Builds and opens a WPF context menu from a list of `CommandItem` entries. `Execute` creates the
 * menu, and `AddSubMenuItems` recursively adds one `MenuItem` per supported entry. Each item's
 * command and parameter are resolved through `CommandDataHelper`, so only entries it supports
 * appear.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Helpers;
using Meltavex.Pacs.WPFCommon.Models;

namespace Meltavex.Pacs.StudyBrowserView.Commands.MenuCommands
{
    public class SubMenuCommand : ICommand
    {
        #region ICommand Members

        public void Execute(object parameter)
        {
            // Requires a non-empty `List<CommandItem>`. A null, an empty list or another type
            // opens no menu.
            if (parameter is List<CommandItem> && (parameter as List<CommandItem>).Count > 0)
            {
                var subMenu = new ContextMenu();
                AddSubMenuItems(subMenu.Items, (parameter as List<CommandItem>));
                // Setting `IsOpen` shows the menu directly without attaching it to any control.
                subMenu.IsOpen = true;
            }
        }

        private void AddSubMenuItems(ItemCollection items, List<CommandItem> commands)
        {
            // One helper is created per call, including each recursive call for nested children.
            var commandHelper = new CommandDataHelper();

            foreach (var kid in commands)
            {
                // An unsupported entry is skipped together with all its children.
                if (commandHelper.SupportsCommand(kid))
                {
                    // Replacing '&' with '_' turns the ampersand access-key marker into WPF's
                    // underscore access-key marker. For example, "&Open" becomes "_Open".
                    var newItem = new MenuItem
                    {
                        Header = kid.DisplayText.Replace('&', '_'),
                        Command = commandHelper.CommandMapping(kid.CommandIdentifier),
                        CommandParameter = commandHelper.TranslateIdentifier(kid.CommandIdentifier)
                    };

                    // Children are added under the new item by recursion; a null or empty child
                    // list leaves it as a leaf.
                    if (kid.ChildrenCommands != null && kid.ChildrenCommands.Count > 0)
                    {
                        AddSubMenuItems(newItem.Items, kid.ChildrenCommands);
                    }

                    // The item is added only after its children are built.
                    items.Add(newItem);
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
        #endregion
    }
}
