using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// An executable that writes a Dicom file to the local image cache.
    /// </summary>
    public interface ICacheDicomFile : IExecutable<CacheDicomFileParams>
    {
    }
}
