/*
 * Defines a session-bound WCF contract of dataset reads. Datasets can be read singly or by series
 * or study, with storage location, for compression or as file information. It also covers routing
 * submission, study presentation states and reconciliation over a date range.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ReadDatasets")]
    public interface IReadDatasets
    {
        [OperationContract(Name = "Load_07_01_17")]
        DatasetsSeriesInfo ReadDataset(string seriesUID, int imageNumber);
        /// <summary>
        /// Takes the numeric series ID rather than the UID that the other series-level reads use.
        /// </summary>
        [OperationContract(Name = "Dataset_05_01_01")]
        List<DatasetsSeriesAvailabilityInfo> ReadDatasetsForCompression(long seriesID);
        [OperationContract(Name = "Dataset_05_02_01")]
        List<DatasetsSeriesInfo> ReadDatasets(string seriesUID);
        [OperationContract(Name = "Load_07_01_02")]
        List<DatasetsSeriesInfo> ReadDatasetsByStudy(string studyUID);
        /// <summary>
        /// This operation and the next return storage-location types instead of plain
        /// DatasetsSeriesInfo.
        /// </summary>
        [OperationContract(Name = "Load_07_01_16")]
        List<DatasetsSeriesStorageInfo> ReadDatasetsWithLocation(string seriesUID);
        [OperationContract(Name = "Load_07_01_15")]
        DatasetsSeriesStorageInfo ReadDatasetWithLocation(string seriesUID, int imageNumber);
        /// <summary>
        /// Takes a dataset's long ID and returns the route rules, studies and destinations that
        /// apply to it.
        /// </summary>
        [OperationContract(Name = "Dat_06_01_01")]
        List<DatasetsRouteRulesStudiesDestinationsInfo> SubmitDatasetForRouting(long dataset);
        [OperationContract(Name = "Load_07_01_18")]
        List<StudyPresentationStatesInfo> ReadPRsForStudyByUID(string studyUID);
        /// <summary>
        /// Both dates are required and mark the start and end of the reconciliation range.
        /// </summary>
        [OperationContract(Name = "Dat_08_04_01")]
        List<DatasetReconciliationInfo> DatasetReconciliation(DateTime startDate, DateTime endDate);
        [OperationContract(Name = "ReadDatasetsFileStorage")]
        List<DatasetFileStorageInfo> ReadSeriesDatasetsFileInformation(string seriesUID);
    }
}
