using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Chooses the next request to save a Dicom file.
    /// </summary>
    public interface ISaveDicomFileRequestPrioritizer : IRequestPrioritizer
    {
    }
}
