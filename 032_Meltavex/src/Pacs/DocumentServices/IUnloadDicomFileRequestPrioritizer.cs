using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Chooses the next request to unload a Dicom file.
    /// </summary>
    public interface IUnloadDicomFileRequestPrioritizer : IRequestPrioritizer
    {
    }
}
