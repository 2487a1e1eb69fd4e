/*
 * Extension methods that build a StorageDataInfo from one stored dataset instance and its study
 * and series context. Both overloads copy the location, instance number, instance UID and storage
 * ID from the dataset. They differ only in where the patient, study and series fields come from.
 */
using Meltavex.PACS.Services;

namespace Meltavex.PACS.Services.Extensions
{
    public static class DatasetsSeriesStorageInfoExtensions
    {
        /// <summary>
        /// The context is split here: patient group, patient ID and study UID come from study,
        /// while modality and series UID come from series.
        /// </summary>
        public static StorageDataInfo ConvertToStorageDataInfo(this DatasetsSeriesStorageInfo datasetInfo, StudyInfo study, SeriesStudyInfo series)
        {
            return new StorageDataInfo()
            {
                DataReference = datasetInfo.Location,
                ImageInstanceNumber = datasetInfo.InstanceNumber,
                InstanceUID = datasetInfo.InstanceUID,
                PatientGroup = study.PatientGroup,
                PatientID = study.PatientID,
                SeriesModality = series.Modality,
                SeriesUID = series.SeriesUID,
                StudyUID = study.StudyUID,
                StorageID = datasetInfo.StorageID
            };
        }

        /// <summary>
        /// A single SeriesDetailInfo supplies every patient, study and series field that the other
        /// overload reads from two objects.
        /// </summary>
        public static StorageDataInfo ConvertToStorageDataInfo(this DatasetsSeriesStorageInfo datasetInfo, SeriesDetailInfo series)
        {
            return new StorageDataInfo()
            {
                DataReference = datasetInfo.Location,
                ImageInstanceNumber = datasetInfo.InstanceNumber,
                InstanceUID = datasetInfo.InstanceUID,
                PatientGroup = series.PatientGroup,
                PatientID = series.PatientID,
                SeriesModality = series.Modality,
                SeriesUID = series.SeriesUID,
                StudyUID = series.StudyUID,
                StorageID = datasetInfo.StorageID
            };
        }
    }
}
