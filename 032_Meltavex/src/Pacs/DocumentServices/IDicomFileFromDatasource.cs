using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// An executable that reads a Dicom file from a data source.
    /// </summary>
    public interface IDicomFileFromDatasource : IExecutable<DicomFileFromDatasourceParams>
    {
    }
}
