namespace Meltavex.PACS.Services
{
    /// <summary>
    /// The patient data service the server publishes as PatientDataService: one object serves
    /// every read and change contract of patients, studies, series, datasets, worklists, reports,
    /// peer reviews, utilizations, critical findings, view settings and filter overrides.
    /// </summary>
    public interface IPatientData
        : IReadPatients
        , IReadPatientStudies
        , IReadStudies
        , IChangeStudies
        , IReadSeries
        , IChangeSeries
        , IReadDatasets
        , IChangeDatasets
        , IReadPatientWorklists
        , IChangePatientWorklists
        , IReadPatientPeerReviews
        , IChangePatientPeerReviews
        , IReadPreliminaryReport
        , IChangePreliminaryReport
        , IReadPatientUtilizations
        , IChangePatientUtilizations
        , IReadDatasetCriticalFindings
        , IChangeDatasetCriticalFindings
        , IReadViewSettings
        , IChangeViewSettings
        , IUserFilterOverrides
        , IRestorePointsData
    {
    }
}
