/*
 * Wires the series study presenter into the host application when the module loader calls
 * Initialize. The hanging protocol manager, generator and lookup services go into a private Unity
 * container, kept separate from the application container handed to the constructor. The module's
 * commands and the presenter factory draw their services from that private container. Initialize
 * then adds two menu entries that open hanging protocol management, and registers the presenter
 * factory with the application's study presenter factory service.
 */
using System;

using Microsoft.Practices.Unity;

using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.SeriesStudyPresenter.Interfaces;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.HangingProtocol.Services;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerDependencies.Interfaces;

using Microsoft.Practices.Composite.Modularity;

namespace Meltavex.Pacs.SeriesStudyPresenter
{
    [Module(ModuleName = "SeriesStudyPresenter")]
    internal sealed class SeriesStudyPresenterModule
        : IModule
    {
        // Static Constructor ///////////////////////////////////////////

        static SeriesStudyPresenterModule()
        {
            // The static constructor fills this static property, so every module instance and
            // every caller of ModuleServiceProvider in the process shares this one container.
            ModuleServiceProvider = new UnityContainer();
        }

        // Constructor //////////////////////////////////////////////////

        public SeriesStudyPresenterModule(
            IUnityContainer serviceProvider)
        {
            // The application container is needed in Initialize to resolve the command aggregator
            // and the study presenter factory service.
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }

            _globalServiceProvider = serviceProvider;
        }

        // Module Service Provider //////////////////////////////////////

        internal static IUnityContainer ModuleServiceProvider
        {
            get;
            private set;
        }

        // IModule //////////////////////////////////////////////////////

        public void Initialize()
        {
            // Services must be registered before RegisterCommands and the factory run, because
            // both resolve the manager and generator from this container.
            RegisterModuleServices(ModuleServiceProvider);

            var commandAggregator = _globalServiceProvider.Resolve<ICommandAggregator>();
            RegisterCommands(commandAggregator);

            IStudyPresenterFactory studyPresenterFactory = new SeriesStudyPresenterFactory(ModuleServiceProvider);
            // A failure to register the factory is only written to debug output. Initialize still
            // completes, with the commands already registered but no series presenter available.
            try
            {
                _globalServiceProvider.Resolve<IStudyPresenterFactoryService>().RegisterPlugInFactory(studyPresenterFactory);
            }
            catch (Exception exception)
            {
                System.Diagnostics.Debug.WriteLine(exception.Message);
            }
        }

        private void RegisterModuleServices(IUnityContainer serviceProvider)
        {
            // The lookup service is built over these two instances, so all three registered
            // services share the same manager and generator.
            var hangingProtocolManagerService = new Services.HangingProtocolManagerService();
            var hangingProtocolGeneratorService = new Services.HangingProtocolGeneratorService();
            var hangingProtocolLookupService = new Meltavex.Pacs.HangingProtocol.Services.HangingProtocolLookupService(
                hangingProtocolManagerService, hangingProtocolGeneratorService);

            // RegisterInstance hands Unity these existing objects, so every Resolve of these
            // interfaces returns the same instances.
            serviceProvider.RegisterInstance<Interfaces.IHangingProtocolManagerService>(hangingProtocolManagerService);
            serviceProvider.RegisterInstance<Meltavex.Pacs.HangingProtocol.IHangingProtocolGeneratorService>(hangingProtocolGeneratorService);
            serviceProvider.RegisterInstance<IHangingProtocolLookupService>(hangingProtocolLookupService);
        }

        private void RegisterCommands(ICommandAggregator commandAggregator)
        {
            CommandAggregatorCommand command;

            Interfaces.IHangingProtocolManagerService hangingProtocolManagerService = ModuleServiceProvider.Resolve<Interfaces.IHangingProtocolManagerService>();
            Meltavex.Pacs.HangingProtocol.IHangingProtocolGeneratorService hangingProtocolGeneratorService = ModuleServiceProvider.Resolve<Meltavex.Pacs.HangingProtocol.IHangingProtocolGeneratorService>();

            // Each menu entry gets its own command view model and command object, but both
            // commands act on the same manager and generator services.
            var editHangingProtocolsCommand = new CommandViewModel(
                        new Commands.EditSettingsCommand(hangingProtocolManagerService, hangingProtocolGeneratorService))
            {
                Name = Applications.PacsViewer.Strings.ManageHangingProtocolsCommandName,
                Description = Applications.PacsViewer.Strings.ManageHangingProtocolsCommandDescription
            };
            // Places the command under the study browser settings path.
            command = new CommandAggregatorCommand(editHangingProtocolsCommand, @"\\StudyBrowser_Settings")
            {
                CommandName = "HangingProtocols"
            };
            commandAggregator.RegisterCommand(command);

            editHangingProtocolsCommand = new CommandViewModel(
                        new Commands.EditSettingsCommand(hangingProtocolManagerService, hangingProtocolGeneratorService))
            {
                Name = Applications.PacsViewer.Strings.ManageHangingProtocolsCommandName,
                Description = Applications.PacsViewer.Strings.ManageHangingProtocolsCommandDescription
            };
            // The parts are joined with single backslashes, giving
            // \\StudyForm_Menu\StudyForm_Study\ followed by the localized study presentation menu
            // item name.
            command = new CommandAggregatorCommand(editHangingProtocolsCommand, @"\\StudyForm_Menu" + @"\" + @"StudyForm_Study" + @"\" + Applications.PacsViewer.Strings.StudyPresentationMenuItemName)
            {
                CommandName = "HangingProtocols"
            };
            commandAggregator.RegisterCommand(command);
        }

        private void UnregisterCommands(ICommandAggregator commandAggregator)
        {
        }

        // Data /////////////////////////////////////////////////////////

        private IUnityContainer _globalServiceProvider;
    }
}
