/*
 * Defines an unnamed, session-bound WCF contract for the exchange side. Patient-history and
 * dataset lookups take a site code or a NovaExchangeFilter wrapper around the usual UID or
 * identifier. Only the first six methods carry OperationContract attributes. The three byte
 * readers at the end have none, so WCF does not publish them.
 */
using System.Collections.Generic;
using System.ServiceModel;

using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
	[ServiceContract(SessionMode=SessionMode.Required)]
	public interface IExchangeDataProvider
    {
		// MISC
        [OperationContract(Name = "QR_Patient_05_01_04")]
        List<FullPatientStudyCacheInfo> GetPatientHistoryInformation(List<PatientFilter> patients,string siteCode);

        /// <summary>
        /// Accepts and returns partial-query wrappers, so results can come back one page at a time.
        /// </summary>
        [OperationContract(Name = "QR_Patient_05_01_05")]
        PartialQueryResults<PatientStudyInfo> GetPatientHistoryForPatient(PartialQueryParams<PatientFilter> patientFilter, string siteCode);

        /// <summary>
        /// Takes the study UID inside a NovaExchangeFilter instead of as a plain string.
        /// </summary>
        [OperationContract(Name = "QR_Series_05_01_01")]
        List<SeriesStudyInfo> ReadSeriesForStudy(NovaExchangeFilter<string> studyUID);

		// DATASET INFO
        [OperationContract(Name = "QR_Dataset_05_01_01")]
        DatasetsSeriesInfo ReadDataset(NovaExchangeFilter<string> seriesUIDFilter, int imageNumber);

        [OperationContract(Name = "QR_Dataset_05_01_02")]
        List<DatasetsSeriesInfo> ReadDatasets(NovaExchangeFilter<string> seriesUIDFilter);

        [OperationContract(Name = "QR_Dataset_05_01_06")]
        List<DatasetsSeriesInfo> ReadDatasetsByStudy(NovaExchangeFilter<string> studyUIDFilter);

		// DATASET READING

		byte[] GetImageChunk(NovaExchangeFilter<DicomDatasetIdentifier> dicomDatasetFilter, int frame, int chunk);

		/// <summary>
		/// Matches IDatasetProvider.GetDataset's offset and size paging, with the identifier
		/// wrapped in a NovaExchangeFilter.
		/// </summary>
		byte[] GetDataset(NovaExchangeFilter<DicomDatasetIdentifier> dicomDatasetFilter, int offset, int size);

		/// <summary>
		/// Adds the same byte compression selector that IDatasetProvider.GetCompressedDataset
		/// takes.
		/// </summary>
		byte[] GetCompressedDataset(NovaExchangeFilter<DicomDatasetIdentifier> dicomDatasetFilter, int offset, int size, byte compression);
	}
}
