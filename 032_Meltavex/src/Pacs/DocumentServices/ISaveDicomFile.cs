using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// An executable that saves a Dicom file.
    /// </summary>
    public interface ISaveDicomFile : IExecutable<SaveDicomFileParams>
    {
    }
}
