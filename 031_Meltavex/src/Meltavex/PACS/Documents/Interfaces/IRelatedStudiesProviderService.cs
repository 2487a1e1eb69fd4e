namespace Meltavex.Pacs.Documents.Interfaces
{
    using Meltavex.Common.ComponentModel;
    using Meltavex.Pacs.Documents.Models;

    /// <summary>
    /// Supports discovering studies for a specified patient from the datasource. This
    /// interface is used to find both prior and comparison studies to a specified patient's
    /// study.
    /// </summary>
    public interface IRelatedStudiesProviderService
        : System.IDisposable
    {
        /// <summary>
        /// The study data from which related studies should be calculated.
        /// </summary>
        StudyPatientModel StudyPatient { get; set; }

        /// <summary>
        /// Collection containing the related study data for the current StudyPatient.
        /// </summary>
        IObservableEnumerable<StudyPatientModel> RelatedStudies { get; }

        /// <summary>
        /// Refreshes the results in the RelatedStudies collection.
        /// </summary>
        void RefreshStudies();
    }
}
