/*
 * Keeps the study browser menu tree in step with mediator messages. When a menu-items message
 * arrives, supported top-level commands are copied into MenuItems, and the source tree is then
 * pruned of unsupported commands at every level while the remaining ones are prepared for menu
 * use. Visibility messages look up a menu item by tag anywhere in that tree and set its check
 * state. A visible view whose item is not yet present has its tag recorded in
 * CommandDataHelper.VisibleTags instead.
 */
namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Menu
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Meltavex.Pacs.StudyBrowserView.Helpers;
    using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views;
    using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
    using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
    using Meltavex.Pacs.WPFCommon.MediatorBase.MessageDataTypes.Menus;
    using Meltavex.Pacs.WPFCommon.Models;

    using Meltavex.Shared.Messaging;

    public class StudyBrowserMenuViewModel : NotifyPropertyObject
    {
        #region Properties

        public ObservableCollection<CommandItem> MenuItems { get; set; }
        
        public CurrentSizes CurrentSizes { get; set; }

        #endregion

        #region Members

        readonly CommandDataHelper _commandDataHelper = new CommandDataHelper();
        readonly IconHelper _iconHelper = new IconHelper();

        #endregion
        
        /// <summary>
        /// Constructor
        /// </summary>
        public StudyBrowserMenuViewModel()
        {
            CurrentSizes = new CurrentSizes();
            MenuItems = new ObservableCollection<CommandItem>();
            // Both handlers are registered once per instance, in the constructor; nothing in this
            // class unregisters them.
            StudyBrowserIncomingMediator.Instance.Register(
                StudyBrowserIncomingMessages.StudyBrowserMenuItemsLoaded, OnMenuItemsLoaded);
            InternalMediator.Instance.Register(InternalMessages.VisibilityChanged, OnVisibilityChanged);
        }

        private void OnMenuItemsLoaded(object obj)
        {
            // Clearing first makes each load replace the menu rather than append to it; a payload
            // that is not CommandItems leaves the menu empty.
            MenuItems.Clear();
            
            var commandItemData = obj as CommandItems;
            if (commandItemData != null)
            {
                foreach (var commandItem in commandItemData.Commands)
                {
                    if (_commandDataHelper.SupportsCommand(commandItem))
                    {
                        MenuItems.Add(commandItem);
                    }
                }
                // MenuItems holds the same top-level objects as Commands, so the setup and child
                // pruning done here also apply to the displayed items.
                UpdateCommands(commandItemData.Commands);
            }
        }

        private void UpdateCommands(List<CommandItem> commandItems)
        {
            // Walks backwards so that removing an item shifts only items already visited. Example:
            // for [A, B, C] with B unsupported, i=2 keeps C, i=1 removes B, i=0 keeps A.
            for (var i = commandItems.Count - 1; i >= 0; i--)
            {
                var commandItem = commandItems[i];
                if (_commandDataHelper.SupportsCommand(commandItem))
                {
                    commandItem.SetupForUseInMenu(_commandDataHelper, _iconHelper);
                    if (commandItem.ChildrenCommands != null)
                    {
                        // Nested submenus are pruned and prepared by the same rule, to any depth.
                        UpdateCommands(commandItem.ChildrenCommands);
                    }
                }
                else
                {
                    commandItems.Remove(commandItem);
                }
            }
        }

        private void OnVisibilityChanged(object obj)
        {
            if (obj is ViewVisibilityData)
            {
                var visibilityData = obj as ViewVisibilityData;
                var menuTag = visibilityData.ViewType.ToString();
                var commandItem = FindTag(menuTag, MenuItems.ToList());
                if (commandItem != null)
                {
                    commandItem.IsChecked = visibilityData.Visible;
                    // Returning here skips the pending-tag record, so only tags whose item is not
                    // found are remembered.
                    return;
                }

                // Save the visibility for Menu item update after it loads
                if (visibilityData.Visible)
                {
                    // Hiding a view whose item is not found records nothing.
                    CommandDataHelper.VisibleTags.Add(menuTag);
                }
            }
        }

        /// <summary>
        /// Depth-first search in list order: each item is tested before its children, and the first
        /// match wins. Returns null when nothing matches, including for an empty list.
        /// </summary>
        private CommandItem FindTag(string menuTag, List<CommandItem> menuItems)
        {
            foreach (var menuItem in menuItems)
            {
                if (menuItem.TagName == menuTag)
                {
                    return menuItem;
                }
                if (menuItem.ChildrenCommands != null)
                {
                    var rtnItem = FindTag(menuTag, menuItem.ChildrenCommands);
                    if (rtnItem != null)
                    {
                        return rtnItem;
                    }
                }
            }
            return null;
        }
    }
}
