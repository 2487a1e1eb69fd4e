/*
 * Defines a session-bound WCF contract for editing datasets: update one, delete or move images
 * within a series, and set instance UIDs or a study's presentation state.
 */
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ChangeDatasets")]
    public interface IChangeDatasets
    {
        /// <summary>
        /// Returns a long, the same type that UpdateDatasetInstanceUID takes as its dataset
        /// argument.
        /// </summary>
        [OperationContract(Name = "Dataset_07_01_02")]
        long UpdateDataset(DatasetsSeriesInfo dataset);
        [OperationContract(Name = "Dataset_07_01_05")]
        void DeleteDataset(string seriesUID, int imageNumber);
        /// <summary>
        /// Images are picked by instance number inside seriesUID and go to newSeriesUID.
        /// </summary>
        [OperationContract(Name = "Dataset_07_01_06")]
        void MoveDatasets(string seriesUID, int[] instanceNumbers, string newSeriesUID);
        [OperationContract(Name = "Dataset_07_01_07")]
        void UpdateDatasetInstanceUID(long dataset, string instanceUID);
        /// <summary>
        /// Links a study by UID to a presentation-state record given as a long ID.
        /// </summary>
        [OperationContract(Name = "Dataset_07_01_08")]
        void InsertOrUpdateStudyPR(string studyUID, long prID);

    }
}
