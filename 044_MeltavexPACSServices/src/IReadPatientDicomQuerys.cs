/*
 * Defines a session-bound WCF contract of DICOM queries at the patient, study, series and dataset
 * levels. Each takes a filter or UIDs and returns response-info lists.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ReadPatientDicomQuerys")]
    public interface IReadPatientDicomQuerys
    {
        [OperationContract(Name = "Dicom_09_01_01")]
        List<DicomPatientResponseInfo> ReadDicomPatientInfo(DicomPatientFilter filter);
        [OperationContract(Name = "Dicom_09_01_02")]
        List<DicomStudyResponseInfo> ReadDicomStudyInfo(DicomStudyFilter filter);
        [OperationContract(Name = "Dicom_09_01_03")]
        List<DicomSeriesResponseInfo> ReadDicomSeriesInfo(DicomSeriesFilter filter);
        /// <summary>
        /// Unlike the other image reads in these contracts, imageNumber is passed as a string here.
        /// </summary>
        [OperationContract(Name = "Dicom_09_01_04")]
        List<DicomDatasetResponseInfo> ReadDicomDatasetInfo(string seriesUID, string imageNumber);
    }
}
