// Stand-in for the PACS server's patient data service (PatientDataService, also published as the
// DICOM pass-through service): the study, series and dataset reads that part 008's data sources
// make, answered from the files of the archive folder. Other reads of the interfaces are refused.
using System;
using System.Collections.Generic;
using Meltavex.PACS.Services;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.Stubs.PacsServer
{
    public partial class PatientDataService : MarshalByRefObject, IReadPatientStudies, IReadSeries, IReadDatasets
    {
        private readonly FolderArchive _archive;

        public PatientDataService(FolderArchive archive)
        {
            _archive = archive;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public List<PatientStudyInfo> ReadPatientStudiesForPatient(PatientIdentifier patientID)
        {
            return _archive.Index().ReadPatientStudiesForPatient(patientID);
        }

        public List<PatientStudyInfo> FindStudies(PatientStudiesFilter filter)
        {
            return _archive.Index().FindStudies(filter);
        }

        public List<PatientStudyInfo> ReadOlderRelatedPatientStudies(RelatedPatientStudyData primaryStudy, RelatedStudyCriteria relatedStudyCriteria)
        {
            return _archive.Index().ReadOlderRelatedPatientStudies(primaryStudy, relatedStudyCriteria);
        }

        public List<SeriesStudyInfo> ReadSeriesForStudy(string studyUID)
        {
            return _archive.Index().ReadSeriesForStudy(studyUID);
        }

        public List<DatasetsSeriesInfo> ReadDatasets(string seriesUID)
        {
            return _archive.Index().ReadDatasets(seriesUID);
        }

        PartialQueryResults<PatientStudyInfo> IReadPatientStudies.ReadExtendedPatientStudiesForPatient(PartialQueryParams<PatientIdentifier> patientID) { throw new NotSupportedException(); }
        List<PatientStudyInfo> IReadPatientStudies.ReadStudiesByUID(string studyUID) { throw new NotSupportedException(); }
        SeriesStudyInfo IReadSeries.ReadSeries(string seriesUID) { throw new NotSupportedException(); }
        SeriesDetailInfo IReadSeries.ReadSeriesDetailBySeriesUID(string seriesUID) { throw new NotSupportedException(); }
        List<SeriesDetailInfo> IReadSeries.ReadSeriesDetailForCompression(string modality, byte ratio, DateTime maxStudyDate) { throw new NotSupportedException(); }
        DatasetsSeriesInfo IReadDatasets.ReadDataset(string seriesUID, int imageNumber) { throw new NotSupportedException(); }
        List<DatasetsSeriesAvailabilityInfo> IReadDatasets.ReadDatasetsForCompression(long seriesID) { throw new NotSupportedException(); }
        List<DatasetsSeriesInfo> IReadDatasets.ReadDatasetsByStudy(string studyUID) { throw new NotSupportedException(); }
        List<DatasetsSeriesStorageInfo> IReadDatasets.ReadDatasetsWithLocation(string seriesUID) { throw new NotSupportedException(); }
        DatasetsSeriesStorageInfo IReadDatasets.ReadDatasetWithLocation(string seriesUID, int imageNumber) { throw new NotSupportedException(); }
        List<DatasetsRouteRulesStudiesDestinationsInfo> IReadDatasets.SubmitDatasetForRouting(long dataset) { throw new NotSupportedException(); }
        List<StudyPresentationStatesInfo> IReadDatasets.ReadPRsForStudyByUID(string studyUID) { throw new NotSupportedException(); }
        List<DatasetReconciliationInfo> IReadDatasets.DatasetReconciliation(DateTime startDate, DateTime endDate) { throw new NotSupportedException(); }
        List<DatasetFileStorageInfo> IReadDatasets.ReadSeriesDatasetsFileInformation(string seriesUID) { throw new NotSupportedException(); }
    }
}
