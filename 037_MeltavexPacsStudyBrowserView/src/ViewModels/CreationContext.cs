namespace Meltavex.Pacs.StudyBrowserView.ViewModels
{
    /// <summary>
    /// A single process-wide value starting at 1 that any code can change.
    /// </summary>
    public static class CreationContext
    {
        public static int Value = 1;

        /// <summary>
        /// The fixed contexts, numbered as CreationTypes: the main study browser (the default Value, and the host's
        /// StudyBrowserContext), the file explorer and the series picker. Dialogs such as patient
        /// history use their own hash code.
        /// </summary>
        public const int StudyBrowser = (int)CreationTypes.StudyBrowserView;
        public const int FileExplorer = (int)CreationTypes.FileExplorer;
        public const int SeriesPickerView = (int)CreationTypes.SeriesPicker;
    }
}
