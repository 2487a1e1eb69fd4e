using System.Linq;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels
{
    /// <summary>
    /// Describes how and where a StudyBrowserView Instance has been created in an application.
    /// </summary>
    public enum CreationTypes
     {
        /// <summary>
        /// Standard Study Browser View
        /// </summary>
        StudyBrowserView = 1,
        /// <summary>
        /// Created from a File Explorer View
        /// </summary>
        FileExplorer = 2,
        /// <summary>
        /// Used for a Series Picker
        /// </summary>
        SeriesPicker = 3,
    }
}
