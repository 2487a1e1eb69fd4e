using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// An executable that unloads a Dicom file to free memory.
    /// </summary>
    public interface IUnloadDicomFile : IExecutable<UnloadDicomFileParams>
    {
    }
}
