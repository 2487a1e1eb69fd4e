namespace Meltavex.Pacs.StudyBrowserView.ViewModels
{
    /// <summary>
    /// Creation contexts that the series thumbnail view model tells apart: the main study list
    /// (CreationContext.StudyBrowser) and the series tray of the patient history, which has no
    /// open button.
    /// </summary>
    public enum ContextID
    {
        MainStudyListContextId = CreationContext.StudyBrowser,
        PatientHistoryContextId = CreationContext.SeriesPickerView,
    }
}
