using System;

using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Unity;

using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.MammographyStudyPresenter.Services;
using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Pacs.MammographyStudyPresenter
{
    /// <summary>
    /// Registers the mammography study presenter as a plugin.
    /// </summary>
    [Module(ModuleName = "MammographyStudyPresenter")]
    internal sealed class MammographyStudyPresenterModule : IModule
    {
        #region Private fields

        private IUnityContainer _globalServiceProvider = null;

        #endregion

        #region MammographyStudyPresenterModule Class Constructor

        /// <summary>
        /// The container is static, so every instance of this module shares one module-level
        /// service provider, separate from the global one passed to the constructor.
        /// </summary>
        static MammographyStudyPresenterModule()
        {
            ModuleServiceProvider = new UnityContainer();
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        public MammographyStudyPresenterModule(IUnityContainer serviceProvider)
        {
            // The global container is needed in Initialize to find the study presenter factory
            // service, so a null one is rejected up front.
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }

            this._globalServiceProvider = serviceProvider;
        }

        #endregion

        #region Internal properties

        internal static IUnityContainer ModuleServiceProvider
        {
            get;
            private set;
        }

        #endregion

        #region IModule Members

        /// <summary>
        /// Installs this plugin in the current environment.
        /// </summary>
        public void Initialize()
        {
            // Register services defined by this module
            RegisterModuleServices(ModuleServiceProvider);

            // Create an instance of the MammographyStudyPresenterFactory
            IStudyPresenterFactory mammoPresenterFactory = new MammographyStudyPresenterFactory(ModuleServiceProvider);

            // Register the mammography study presenter
            try
            {
                // Resolve throws when the service is not registered; the empty catch turns that
                // into a silent no-op, so the presenter is then simply not offered.
                IStudyPresenterFactoryService studyPresenterFactoryService = _globalServiceProvider.Resolve<IStudyPresenterFactoryService>();
                studyPresenterFactoryService.RegisterPlugInFactory(mammoPresenterFactory);
            }
            catch
            {
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Registers the set of services associated with this module.
        /// </summary>
        private void RegisterModuleServices(IUnityContainer serviceProvider)
        {
            // This instance lives in the module container, not the global one, so only code
            // resolving from ModuleServiceProvider sees it.
            IHangingProtocolGeneratorService service = new HangingProtocolGeneratorService();

            // Register the custom hanging protocol generator service
            serviceProvider.RegisterInstance<IHangingProtocolGeneratorService>(service);
        }

        #endregion
    }
}
