namespace Meltavex.Pacs.StudyBrowserView.ViewModels
{
    /// <summary>
    /// A single process-wide value starting at 1 that any code can change.
    /// </summary>
    public static class CreationContext
    {
        public static int Value = 1;
    }
}
