using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Processes requests to read Dicom files from a data source.
    /// </summary>
    public interface IDicomFileFromDatasourceRequestProcessorService : IRequestProcessorService<DicomFileFromDatasourceRequest>
    {
    }
}
