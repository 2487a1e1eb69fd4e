namespace Meltavex.Pacs.StudyBrowserView.Models.ViewerStatistics
{
    /// <summary>
    /// The tally of one reader for one modality: studies reviewed and studies assigned.
    /// </summary>
    public class RadiologistStatisticsModel
    {
        public string Name { get; set; }
        public string Modality { get; set; }
        public int ReviewedStudies { get; set; }
        public int AssignedStudies { get; set; }
    }
}
