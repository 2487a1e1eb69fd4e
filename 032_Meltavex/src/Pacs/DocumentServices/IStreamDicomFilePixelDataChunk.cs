using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// An executable that reads one chunk of a Dicom file's pixel data from a data source.
    /// </summary>
    public interface IStreamDicomFilePixelDataChunk : IExecutable<StreamDicomFilePixelDataChunkParams>
    {
    }
}
