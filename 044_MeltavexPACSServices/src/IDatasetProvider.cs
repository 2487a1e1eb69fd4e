/*
 * Defines an unnamed, session-bound WCF contract that reads DICOM data as byte arrays, by frame
 * and chunk or by offset and size, and returns reports.
 */
using System.ServiceModel;

namespace Meltavex.PACS.Services
{
	[ServiceContract(SessionMode=SessionMode.Required)]
    public interface IDatasetProvider
    {
        /// <summary>
        /// Addresses data by frame and chunk index rather than by byte offset.
        /// </summary>
        [OperationContract(Name = "Meltavex.PACS.Services.IDatasetProvider.GetImageChunk")]
        byte[] GetImageChunk(DicomDatasetIdentifier dicomDataset, int frame, int chunk);

        /// <summary>
        /// Callers page through a large dataset by moving offset forward by size on each call.
        /// </summary>
        [OperationContract(Name = "Meltavex.PACS.Services.IDatasetProvider.GetDataset")]
        byte[] GetDataset(DicomDatasetIdentifier dicomDataset, int offset, int size);

        /// <summary>
        /// Adds a byte compression selector to the same offset and size paging.
        /// </summary>
        [OperationContract(Name = "Meltavex.PACS.Services.IDatasetProvider.GetCompressedDataset")]
        byte[] GetCompressedDataset(DicomDatasetIdentifier dicomDataset, int offset, int size, byte compression);

        [OperationContract(Name = "Meltavex.PACS.Services.IDatasetProvider.GetReport")]
        ReportData GetReport(ReportIdentifier reportIdentifier);
    }
}
