using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// An executable that loads a whole Dicom file from a data source.
    /// </summary>
    public interface ILoadDicomFileFromDatasource : IDicomFileFromDatasource
    {
    }
}
