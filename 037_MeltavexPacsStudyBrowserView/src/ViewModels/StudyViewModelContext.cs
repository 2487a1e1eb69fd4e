namespace Meltavex.Pacs.StudyBrowserView.ViewModels
{
    /// <summary>
    /// The fixed creation contexts of the study and series grids: 1 for the study browser view,
    /// 2 for the file explorer view, 3 for the image series trays.
    /// </summary>
    public enum StudyViewModelContext
    {
        StudyBrowserContext = CreationTypes.StudyBrowserView,
        FileExplorerContext = CreationTypes.FileExplorer,
        ImageSeriesTrayContext = CreationTypes.SeriesPicker,
    }
}
