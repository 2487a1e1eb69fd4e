namespace Meltavex.Pacs.Plugins.Interfaces
{
    /// <summary>
    /// Does not extend IMeltavexPlugin; it only adds a tab to the settings editor.
    /// </summary>
    public interface IUISettingsEditorPlugin
    {
        string TabName { get; }
        /// <summary>
        /// Returned as object so this contract needs no reference to a UI framework.
        /// </summary>
        object GetEditorControl();
        void Save();
    }
}
