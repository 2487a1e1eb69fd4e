using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views;

namespace Meltavex.Pacs.StudyBrowserView.Interfaces
{
    /// <summary>
    ///     Common interface for handling layout preferences. 
    /// 
    ///     Irrespective of source, we want to publish which 
    ///     columns are available for StudyBrowser consumption. 
    /// </summary>
    public interface IBrowserLayoutPreferences
    {
        DataGridDisplayPreferences GridPreferences { get; set; }

        int MaxStudies { get; set; }

        bool KeepCurrentSelectionInFilterResults { get; set; }
    }
}
