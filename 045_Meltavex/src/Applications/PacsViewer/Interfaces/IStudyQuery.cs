using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;

namespace Meltavex.Applications.PacsViewer.Interfaces
{
    /// <summary>
    /// Ties a query to its filter sources and the list that shows the results.
    /// </summary>
    public interface IStudyQuery
    {
        /// <summary>
        /// Reperforms the previous query and updates the screen contents
        /// with any changes.    
        /// </summary>
        void Refresh();

        /// <summary>
        /// Applies the current filters, where Refresh repeats the last query.
        /// </summary>
        void Update();

        IFilterSetContainer FilterSetContainer { get; set; }
        IPatientStudiesFilterSetContainer PatientStudiesFilterSetContainer { get; set; }
        IStudyListContainer StudyListContainer { get; set; }
    }
}
