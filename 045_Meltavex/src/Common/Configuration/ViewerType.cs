namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// Where a custom tool is offered; the name also prefixes the tool's menu command.
    /// </summary>
    public enum ViewerType
    {
        StudyBrowser,
        StudyViewer,
        ImageViewer,
        Diagnostic,
        StudyForm,
        StudyBrowserTools,
        StudyFormTools
    }
}
