namespace Meltavex.Pacs.Plugins.Interfaces
{
    /// <summary>
    /// Base contract for the dictation, study-control, viewer and authentication plugins.
    /// </summary>
    public interface IMeltavexPlugin
    {
        IMeltavexPluginCallback MeltavexPluginCallback { get; set; }
        string PluginName { get; }

        /// <summary>
        ///     Initialize the plugin
        /// </summary>
        void Initialize();

        /// <summary>
        ///     Wrap up any work the plugin is performing
        /// </summary>
        void TearDown();

        /// <summary>
        ///     Check to see if the plugin is able to work given the available dependencies on the end user's system
        /// </summary>
        /// <returns>true is the plugin can work successfully, false otherwise</returns>
        bool AreDependenciesPresent();
    }
}
