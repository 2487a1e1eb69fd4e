using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Chooses the next request to read a Dicom file from a data source.
    /// </summary>
    public interface IDicomFileFromDatasourceRequestPrioritizer : IRequestPrioritizer
    {
    }
}
