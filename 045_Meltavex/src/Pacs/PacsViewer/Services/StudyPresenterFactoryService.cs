/*
 * Keeps each study presenter plug-in factory's StudyPresenterSettings in step with the value set
 * here. Plug-ins present at assignment get it, later ones get it on registration, and unregistered
 * ones are cleared. It also supplies two commands for managing study presenters, built on the
 * first RegisterCommands call.
 */
using System.Collections.Generic;
using Meltavex.Applications.PacsViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.StudyPresenter.Commands;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerDependencies.Interfaces;

namespace Meltavex.Pacs.PacsViewer.Services
{
    sealed class StudyPresenterFactoryService : PlugInFactoryService<IStudyPresenterFactory>, IStudyPresenterFactoryService
    {
        private StudyPresenterSettings _settings;
        private IList<CommandAggregatorCommand> _commands; 

        StudyPresenterSettings IStudyPresenterFactoryService.Settings 
        {
            get { return _settings; }
            set 
            { 
                // The setter does not compare values, so reassigning the same settings still
                // pushes them to every plug-in, and null clears them all.
                _settings = value;
                // Set the given setting's to its internal plugin collection
                foreach (IStudyPresenterFactory plugIn in PlugIns)
                {
                    plugIn.StudyPresenterSettings = _settings;
                }
            }
        }

        private IList<CommandAggregatorCommand> InternalCommands
        {
            get
            {
                if (_commands == null)
                    _commands = new List<CommandAggregatorCommand>();
                return _commands;
            }
        }

        public void RegisterCommands(ICommandAggregator commandAggregator)
        {
            // Building only when the list is empty keeps repeated calls from adding duplicate
            // commands.
            if (InternalCommands.Count == 0)
                CreateCommands();

            // Commands are built even when mammography is off, but then they never reach the
            // aggregator.
            if( App.Instance.IsMammographyEnabled)
                commandAggregator.RegisterCommandRange(InternalCommands);
        }

        public void UnregisterCommands(ICommandAggregator commandAggregator)
        {
            commandAggregator.UnregisterCommandRange(InternalCommands);
        }

        public override void RegisterPlugInFactory(IStudyPresenterFactory plugIn)
        {
            // Base registration runs first, then the plug-in receives the current settings, which
            // may still be null.
            base.RegisterPlugInFactory(plugIn);
            // Set the settings for the plugin on its way in.
            plugIn.StudyPresenterSettings = _settings;
        }

        public override void UnregisterPlugInFactory(IStudyPresenterFactory plugIn)
        {
            base.UnregisterPlugInFactory(plugIn);
            // Remove the settings for the plugin on its way out.
            plugIn.StudyPresenterSettings = null;
        }


        private void CreateCommands()
        {
            CommandAggregatorCommand command = null;
               
            // Each command wraps its own ManageStudyPresentersCommand bound to this service. The
            // assignment inside Add keeps a handle for setting CommandName below.
            InternalCommands.Add(command = new CommandAggregatorCommand(
                    new CommandViewModel(new ManageStudyPresentersCommand(this))
                                {
                                    Name = Strings.ManageStudyPresentersCommandName,
                                    Description = Strings.ManageStudyPresentersCommandDescription
                                }, @"\\StudyBrowser_Settings"));
            // The aggregator adds a command to the main menus only under this name. Its path
            // splits on backslashes with empty parts dropped, leaving the single segment
            // StudyBrowser_Settings.
            command.CommandName = "HangingProtocols";

            // The path joins to \\StudyForm_Menu\StudyForm_Study\ plus
            // Strings.StudyPresentationMenuItemName, which gives three segments after splitting.
            InternalCommands.Add(command = new CommandAggregatorCommand(
                                                new CommandViewModel(new ManageStudyPresentersCommand(this))
                                                          {
                                                             Name = Strings.ManageStudyPresentersCommandName,
                                                             Description = Strings.ManageStudyPresentersCommandDescription
                                                          },  
                                                string.Format("{0}{1}{2}", @"\\StudyForm_Menu\StudyForm_Study", @"\", Strings.StudyPresentationMenuItemName)));
                                        command.CommandName = "HangingProtocols";
        }
   }
}
