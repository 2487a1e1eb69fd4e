using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Processes requests to stream Dicom files from a data source, header first.
    /// </summary>
    public interface IStreamDicomFileFromDatasourceRequestProcessorService : IRequestProcessorService<DicomFileFromDatasourceRequest>
    {
    }
}
