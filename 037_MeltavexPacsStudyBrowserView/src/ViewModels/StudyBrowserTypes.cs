namespace Meltavex.Pacs.StudyBrowserView.ViewModels
{
    /// <summary>
    /// Context numbers that name which study browser sent a request, so the answer can be routed
    /// back to it.
    /// </summary>
    public static class StudyBrowserTypes
    {
        public static class StudyBrowsers
        {
            /// <summary>
            /// The main study browser window; the same number as its creation context.
            /// </summary>
            public const int StudyBrowserViewWindow = CreationContext.StudyBrowser;
        }
    }
}
