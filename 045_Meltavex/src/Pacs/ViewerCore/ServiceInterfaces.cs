namespace Meltavex.Pacs.ViewerCore
{
    using Meltavex.Applications.PacsViewer.DicomViewer;
    using Meltavex.Pacs.PacsViewer;
    using Meltavex.Pacs.ViewerDependencies;
    using Meltavex.Pacs.ViewerDependencies.Interfaces;

    /// <summary>
    /// An interface for presenter factories.
    /// </summary>
    internal interface IStudyPresenterFactory : IPlugInFactory<IStudyPresenterAdapter>
    {
        #region Properties

        /// <summary>
        /// Gets or sets the study presenter settings.
        /// </summary>
        StudyPresenterSettings StudyPresenterSettings { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Edits the study presenter settings.
        /// </summary>
        void EditSettings();

        #endregion
    }

    /// <summary>
    /// A service which manages presenter factories and lightnav work flows.
    /// </summary>
    internal interface IStudyPresenterFactoryService
        : IPlugInFactoryService<IStudyPresenterFactory>
    {
        #region Properties

        /// <summary>
        /// Gets or sets the study presenter settings.
        /// </summary>
        StudyPresenterSettings Settings { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Registers context predicates and command triggers. These are required to enable the lightnav work flows features.
        /// This covers basic commands using using the hot tags and orbital menu dials.
        /// </summary>
        /// <param name="cmdAggregator">The command aggregator used to register commands.</param>
        void RegisterCommands(ICommandAggregator cmdAggregator);

        /// <summary>
        /// Removes registration of context predicates and command triggers.
        /// </summary>
        /// <param name="cmdAggregator">The command aggregator used to unregister commands.</param>
        void UnregisterCommands(ICommandAggregator cmdAggregator);

        #endregion
    }
}
