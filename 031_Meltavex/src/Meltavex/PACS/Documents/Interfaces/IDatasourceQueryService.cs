namespace Meltavex.Pacs.Documents.Interfaces
{
    using Meltavex.Common.ComponentModel;
    using Meltavex.Pacs.Documents.Models;

    /// <summary>
    /// Queries the datasource and maintains ResultSets of query results.
    /// </summary>
    /// <remarks>
    /// Implementations of this interface are expected to adapt raw datasource
    /// models to the appropriate PACS domain model objects.
    /// 
    /// Note that this interface extends the IObservableCollection interface,
    /// which extends INotifyPropertyChanged and INotifyCollectionChanged. This
    /// means that consumers of this interface that are thread-agnostic should
    /// marshal all events to the UI thread to ensure events are raised and
    /// properly handled.
    /// </remarks>
    /// <seealso cref="Meltavex.Pacs.Documents.Models.StudyPatientModel"/>
    /// <seealso cref="Meltavex.Pacs.Documents.Models.StudyModel"/>
    /// <seealso cref="Meltavex.Pacs.Documents.Models.PatientModel"/>
    public interface IDatasourceQueryService
    {
        /// <summary>
        /// Populated TFilteredModel's
        /// </summary>
        IObservableEnumerable<StudyPatientModel> ResultSet { get; }
    }
}
