using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Chooses the next request to cache a Dicom file.
    /// </summary>
    public interface ICacheDicomFileRequestPrioritizer : IRequestPrioritizer
    {
    }
}
