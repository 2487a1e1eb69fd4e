using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerDependencies.Interfaces;

namespace Meltavex.Pacs.PacsViewer.Services
{
    /// <summary>
    /// This component acts as a centralized location for common commands used by the PACS viewer.
    /// </summary>
    internal sealed class CommandAggregatorService : Model, ICommandAggregator
    {
        /// <summary>
        /// Only subscribed in the constructor; Dispose detaches the handler and nulls this so the
        /// handler is removed once.
        /// </summary>
        private Preferences _preferences;
        /// <summary>
        /// Primary command bar of the study browser.
        /// </summary>
        private CustomToolStripToolbars _studyBrowserToolbars;
        /// <summary>
        /// Study presentation command bar of the study form.
        /// </summary>
        private CustomToolStripToolbars _studyFormToolbars;
        private IObservableList<CommandAggregatorCommand> _commands;

        /// <summary>
        /// Menus are not touched here; they are only wired when the tool preferences report they
        /// have loaded.
        /// </summary>
        public CommandAggregatorService(Preferences preferences)
        {
            if (preferences == null)
                throw new ArgumentNullException("preferences");

            _preferences = preferences;
            _preferences.ToolPreferencesLoadedEvent += OnToolPreferencesLoaded;

            // Lets the Model base check, on dispose, that the object is disposed properly.
            IsDisposeValidationEnabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached before the fields are dropped so the preferences and
                // toolbars no longer hold this service alive through events.
                if (_preferences != null)
                {
                    _preferences.ToolPreferencesLoadedEvent -= OnToolPreferencesLoaded;
                    _preferences = null;
                }

                if (_studyBrowserToolbars != null)
                {
                    _studyBrowserToolbars.PropertyChanging -= OnCustomToolbarPropertyChanging;
                    _studyBrowserToolbars.PropertyChanged -= OnCustomToolbarPropertyChanged;
                    _studyBrowserToolbars = null;
                }
                if (_studyFormToolbars != null)
                {
                    _studyFormToolbars.PropertyChanging -= OnCustomToolbarPropertyChanging;
                    _studyFormToolbars.PropertyChanged -= OnCustomToolbarPropertyChanged;
                    _studyFormToolbars = null;
                }

                if (_commands != null)
                {
                    // Clearing raises change notifications to anyone observing Commands before the
                    // list is released.
                    _commands.Clear();
                    _commands = null;
                }
            }

            base.Dispose(disposing);
        }
       
        /// <summary>
        /// Read-only view of the same list that the register methods change, so observers see
        /// additions and removals as they happen.
        /// </summary>
        public IObservableEnumerable<CommandAggregatorCommand> Commands { get { return InternalCommands; } }

        private IObservableList<CommandAggregatorCommand> InternalCommands
        {
            get
            {
                // Created lazily, so Commands is never null until Dispose sets the field back to
                // null; a later read then makes a new empty list.
                if (_commands == null)
                    _commands = new ThreadSafeObservableCollection<CommandAggregatorCommand>();
                return _commands;
            }
        }

        /// <SUMMARY>
        /// Registers a command in the default location to prevent redundant code in implementing components.
        /// </SUMMARY>
        /// <param name="command">Command to add to default menu locations.</param>
        public void RegisterCommand(CommandAggregatorCommand command)
        {
            if (command == null)
                throw new ArgumentNullException("command");

            // Registering the same command twice throws here, unlike RegisterCommandRange, which
            // skips duplicates silently.
            if (InternalCommands.Contains(command))
                throw new ArgumentException(string.Format("Command already exists: {0}", command.ToString()));

            InternalCommands.Add(command);
            
            string temp = command.CommandName.ToString();
            // Any command whose name contains "StudyForm_" has its button enabled on the study
            // form custom toolbar; unregistering disables it again.
            if (temp.Contains("StudyForm_"))
                App.Instance.Preferences.Tool.StudyForm_CustomToolBar.ToolEnable(true, command.CommandName);

            // Only commands named "HangingProtocols" are placed in the menus here; other commands
            // reach a menu only when the menu is rebuilt through RegisterCommandsWithMenu.
            if (command.CommandName == "HangingProtocols")
            {
                // Before tool preferences load, both toolbar fields are null and the command is
                // only kept in the list; it is added to the menus when OnToolPreferencesLoaded
                // runs.
                if (_studyBrowserToolbars != null && _studyBrowserToolbars.MainMenu != null)
                {
                    AddCommandToMenu(_studyBrowserToolbars.MainMenu, command);
                }
                if (_studyFormToolbars != null && _studyFormToolbars.MainMenu != null)
                {
                    AddCommandToMenu(_studyFormToolbars.MainMenu, command);
                }
            }
        }

        /// <SUMMARY>
        /// Registers a group of commands in the default location to prevent redundant code in implementing components.
        /// </SUMMARY>
        /// <param name="commands">Commands to add to default menu locations.</param>
        public void RegisterCommandRange(IEnumerable<CommandAggregatorCommand> commands)
        {
            if (commands == null)
                throw new ArgumentNullException("commands");

            bool studyBrowserCommandAdded = false;
            bool studyFormCommandAdded = false;
            foreach (var cmd in commands)
            {
                // A command already in the list is not added again, but its toolbar and menu steps
                // below still run for it.
                if (!InternalCommands.Contains(cmd))
                {
                    InternalCommands.Add(cmd);
                }

                string cmdName = cmd.CommandName.ToString();
                if (cmdName.Contains("StudyForm_"))
                    App.Instance.Preferences.Tool.StudyForm_CustomToolBar.ToolEnable(true, cmd.CommandName);

                // The menu entry is added even when the command was already registered, so
                // repeating a range can give the menu a second entry for the same command.
                if (cmd.CommandName == "HangingProtocols")
                {
                    if (_studyBrowserToolbars != null && _studyBrowserToolbars.MainMenu != null)
                    {
                        if (AddCommandToMenu(_studyBrowserToolbars.MainMenu, cmd))
                            studyBrowserCommandAdded = true;
                    }
                    if (_studyFormToolbars != null && _studyFormToolbars.MainMenu != null)
                    {
                        if (AddCommandToMenu(_studyFormToolbars.MainMenu, cmd))
                            studyFormCommandAdded = true;
                    }
                }
            }
        }

        /// <SUMMARY>
        /// Unregisters a command in the default location to prevent redundant code in implementing components.
        /// </SUMMARY>
        /// <param name="command">Command to remove from default menu locations.</param>
        public void UnregisterCommand(CommandAggregatorCommand command)
        {
            if (command == null)
                throw new ArgumentNullException("command");

            // Remove on a command that is not in the list does nothing, so the menu cleanup below
            // still runs.
            InternalCommands.Remove(command);

            string cmdName = command.CommandName.ToString();
            if (cmdName.Contains("StudyForm_"))
                App.Instance.Preferences.Tool.StudyForm_CustomToolBar.ToolEnable(false, command.CommandName);

            if (command.CommandName == "HangingProtocols")
            {    
                if (_studyBrowserToolbars != null && _studyBrowserToolbars.MainMenu != null)
                {
                    RemoveCommandFromMenu(_studyBrowserToolbars.MainMenu, command);
                }
                if (_studyFormToolbars != null && _studyFormToolbars.MainMenu != null)
                {
                    RemoveCommandFromMenu(_studyFormToolbars.MainMenu, command);
                }
            }
        }

        /// <SUMMARY>
        /// Unregisters a group of commands in the default location to prevent redundant code in implementing components.
        /// </SUMMARY>
        /// <param name="commands">Commands to remove from default menu locations.</param>
        public void UnregisterCommandRange(IEnumerable<CommandAggregatorCommand> commands)
        {
            if (commands == null)
                throw new ArgumentNullException("commands");

            bool studyBrowserCommandAdded = false;
            bool studyFormCommandAdded = false;
            foreach (var cmd in commands)
            {
                // Each command is taken out of the list before its menu entry is removed;
                // RemoveCommandFromMenu finds the entry by the command object, so the order does
                // not change what is removed.
                InternalCommands.Remove(cmd);

                string cmdName = cmd.CommandName.ToString();
                if (cmdName.Contains("StudyForm_")) {
                    // The tool is unchecked before it is disabled, so a toggled study form tool is
                    // not left checked.
                    App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(false, cmd.CommandName);
                    App.Instance.Preferences.Tool.StudyForm_CustomToolBar.ToolEnable(false, cmd.CommandName);
                }

                if (cmd.CommandName == "HangingProtocols")
                {
                    if (_studyBrowserToolbars != null && _studyBrowserToolbars.MainMenu != null)
                    {
                        if (RemoveCommandFromMenu(_studyBrowserToolbars.MainMenu, cmd))
                            studyBrowserCommandAdded = true;
                    }
                    if (_studyFormToolbars != null && _studyFormToolbars.MainMenu != null)
                    {
                        if (RemoveCommandFromMenu(_studyFormToolbars.MainMenu, cmd))
                            studyFormCommandAdded = true;
                    }
                }
            }        
        }

        /// <summary>
        /// Runs whenever tool preferences load, including reloads. It first takes every command off
        /// the old menus and unhooks the old toolbar objects, then hooks the new ones and adds
        /// every command, so a reload does not leave duplicate entries or stale handlers.
        /// </summary>
        void OnToolPreferencesLoaded(object sender, System.EventArgs e)
        {
            ToolPreferences preferences = App.Instance.Preferences.Tool;
            if (_studyBrowserToolbars != null)
            {
                // Removal has to happen while the old menus are still referenced; once the fields
                // are replaced they can no longer be reached.
                if (_studyBrowserToolbars.MainMenu != null)
                    UnregisterCommandsWithMenu(_studyBrowserToolbars.MainMenu);
                _studyBrowserToolbars.PropertyChanging -= OnCustomToolbarPropertyChanging;
                _studyBrowserToolbars.PropertyChanged -= OnCustomToolbarPropertyChanged;
            }
            if (_studyFormToolbars != null)
            {
                if (_studyFormToolbars != null)
                    UnregisterCommandsWithMenu(_studyFormToolbars.MainMenu);
                _studyFormToolbars.PropertyChanging -= OnCustomToolbarPropertyChanging;
                _studyFormToolbars.PropertyChanged -= OnCustomToolbarPropertyChanged;
            }

            // The new toolbar objects come from the preferences just loaded and may be null, in
            // which case no menu is filled.
            _studyBrowserToolbars = preferences.StudyBrowser_CustomToolBar;
            if (_studyBrowserToolbars != null)
            {
                _studyBrowserToolbars.PropertyChanging += OnCustomToolbarPropertyChanging;
                _studyBrowserToolbars.PropertyChanged += OnCustomToolbarPropertyChanged;

                if (_studyBrowserToolbars.MainMenu != null)
                    RegisterCommandsWithMenu(_studyBrowserToolbars.MainMenu);
            }
            _studyFormToolbars = preferences.StudyForm_CustomToolBar;
            if (_studyFormToolbars != null)
            {
                _studyFormToolbars.PropertyChanging += OnCustomToolbarPropertyChanging;
                _studyFormToolbars.PropertyChanged += OnCustomToolbarPropertyChanged;

                if (_studyFormToolbars.MainMenu != null)
                    RegisterCommandsWithMenu(_studyFormToolbars.MainMenu);
            }

        }

        /// <summary>
        /// Runs before MainMenu is replaced, so commands are taken out of the old menu while it is
        /// still reachable.
        /// </summary>
        void OnCustomToolbarPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            CustomToolStripToolbars customToolbars = sender as CustomToolStripToolbars;
            switch (e.PropertyName)
            {
                case "MainMenu":
                    if (customToolbars.MainMenu != null)
                        UnregisterCommandsWithMenu(customToolbars.MainMenu);
                    break;
            }
        }

        /// <summary>
        /// Runs after MainMenu is replaced, adding every registered command to the new menu.
        /// </summary>
        void OnCustomToolbarPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CustomToolStripToolbars customToolbars = sender as CustomToolStripToolbars;
            switch (e.PropertyName)
            {
                case "MainMenu":
                    if (customToolbars.MainMenu != null)
                        RegisterCommandsWithMenu(customToolbars.MainMenu);
                    break;
            }
        }

        /// <summary>
        /// Registers all of the commands in the command aggregator command with a particular custom toodlbar menu.
        /// </summary>
        /// <param name="menu"></param>
        private void RegisterCommandsWithMenu(CustomToolbar menu)
        {
            // Every registered command is tried, but only those whose path matches an existing
            // first node in this menu are added.
            foreach (var cmd in Commands)
            {
                AddCommandToMenu(menu, cmd);
            }
        }

        /// <summary>
        /// Unregisters all of the commands in the command aggregator command with a particular custom toodlbar menu.
        /// </summary>
        /// <param name="menu"></param>
        private void UnregisterCommandsWithMenu(CustomToolbar menu)
        {
            foreach (var cmd in Commands)
            {
                RemoveCommandFromMenu(menu, cmd);
            }
        }

        /// <summary>
        /// Add a command to a toolbar menu in the location given by its CommandPath member. Missing nodes
        /// below the first path item are created. Returns true if the command was added.
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private bool AddCommandToMenu(CustomToolbar menu, CommandAggregatorCommand cmd)
        {
            bool added = false;

            CustomToolbarItem item = GetToolbarItem(menu, cmd, true);
            if (item != null)
            {
                CustomToolbarItem childItem = new CustomToolbarItem
                {
                    Name = cmd.CommandName,
                    FriendlyText = cmd.Command.Name,
                    ToolTipText = cmd.Command.Description
                };

                // The command object is stored on the item so RemoveCommandFromMenu can later find
                // the entry by reference.
                childItem.SetCustomObject<ICommand>(cmd.Command);
                item.InsertChild(childItem, item.ChildNodes.Count());

                added = true;
            }

            return added;
        }

        /// <summary>
        /// Remove a command from a toolbar menu in the location given by its CommandPath member.
        /// Returns true if the command was found and removed.
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private bool RemoveCommandFromMenu(CustomToolbar menu, CommandAggregatorCommand cmd)
        {
            bool removed = false;
            CustomToolbarItem itemToRemove = GetToolbarItem(menu, cmd, false);
            if (itemToRemove != null)
            {
                // Check the children again to see if our object exists in the specified location.
                var childItem = itemToRemove.ChildNodes.FirstOrDefault(o => o.GetCustomObject<ICommand>() == cmd.Command);
                if (childItem != null)
                {
                    itemToRemove.RemoveDescendent(childItem);
                    removed = true;
                }
            }

            return removed;
        }

        /// <summary>
        /// Searches for a toolbar item given the path of a CommandAggregatorCommand
        /// </summary>
        /// <param name="menu">Menu item that has been configured already.</param>
        /// <param name="cmd">Command to add to a path on a custom toolbar.</param>
        /// <param name="createSubItems">If true, any nodes in the path that are missing will be created. Otherwise
        /// if a node is missing, the path will be assumed to be not matched, and null wil be returned.</param>
        /// <returns></returns>
        private CustomToolbarItem GetToolbarItem(CustomToolbar menu, CommandAggregatorCommand cmd, bool createSubItems)
        {
            CustomToolbarItem item = null;
            if (menu == null || menu.ChildNodes == null || cmd == null || string.IsNullOrEmpty(cmd.CommandPath))
                return null;

            // Parse the target location
            var targetPath = cmd.CommandPath.Split(@"\".ToCharArray()).Where(o=>!string.IsNullOrEmpty(o)).ToList();

            // Search for the target location in the command area.
            foreach (string pathItem in targetPath)
            {
                if (item == null)
                {
                    // First path item, search the root of the given toolbar item for the target.
                    item = menu.ChildNodes.FirstOrDefault(o => o.Name == pathItem);
                }
                else
                {
                    CustomToolbarItem temp = item.ChildNodes.FirstOrDefault(o => o.Name == pathItem);
                    // When a segment is missing and creation is off, item keeps its parent, so the
                    // search returns the deepest node it found instead of null. Callers therefore
                    // get a partial match.
                    if (temp == null)
                    {
                        // If creating sub items is allowed, create these now.
                        if (createSubItems)
                        {
                            temp = new CustomToolbarItem
                            {
                                Name = pathItem,
                                FriendlyText = pathItem
                            };
                            item.InsertChild(temp, item.ChildNodes.Count());
                            item = temp;
                        }
                    }
                    else
                    {
                        item = temp;
                    }
                }

                // If our item is null, it means that we are not finding a path
                // parameter, let's exit now.
                if (item == null)
                    break;
            }

            return item;
        }        
    }
}
