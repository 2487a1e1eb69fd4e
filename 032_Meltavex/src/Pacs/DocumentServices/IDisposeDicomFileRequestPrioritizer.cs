using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Chooses the next request to dispose of a Dicom file.
    /// </summary>
    public interface IDisposeDicomFileRequestPrioritizer : IRequestPrioritizer
    {
    }
}
