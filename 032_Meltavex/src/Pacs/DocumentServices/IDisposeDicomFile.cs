using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// An executable that disposes of a Dicom file.
    /// </summary>
    public interface IDisposeDicomFile : IExecutable<DisposeDicomFileParams>
    {
    }
}
