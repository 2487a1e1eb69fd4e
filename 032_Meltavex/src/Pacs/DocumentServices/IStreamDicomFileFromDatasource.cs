using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// An executable that streams a Dicom file from a data source.
    /// </summary>
    public interface IStreamDicomFileFromDatasource : IDicomFileFromDatasource
    {
    }
}
