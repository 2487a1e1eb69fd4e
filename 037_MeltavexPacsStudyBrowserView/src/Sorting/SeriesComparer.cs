namespace Meltavex.Pacs.StudyBrowserView.Sorting
{
    /// <summary>
    /// Sort order of the series list (BrowserSeriesModel rows).
    /// </summary>
    public class SeriesComparer : SortPriorityComparer
    {
    }
}
