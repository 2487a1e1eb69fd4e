namespace Meltavex.Pacs.Plugins.Interfaces
{
    /// <summary>
    /// Viewer lifecycle hooks; the callback lets the plugin act back on the viewer.
    /// </summary>
    public interface IPacsViewerPlugin : IMeltavexPlugin
    {
        /// <summary>
        /// Set by the host so the plugin can read settings, lock, unlock or exit the viewer.
        /// </summary>
        IPacsViewerPluginCallback PacsViewerPluginCallback { get; set; }

        /// <summary>
        ///     Called when PACS is closing.
        /// </summary>
        void OnPacsExiting();

        /// <summary>
        ///     Called when PACS is launched.
        /// </summary>
        void OnPacsLaunched();

        /// <summary>
        ///     Called when PACS is activated.
        /// </summary>
        void OnPacsActivated();

        /// <summary>
        ///     Called when PACS is minimized / deactivated.
        /// </summary>
        void OnPacsMinimized();
    }
}
