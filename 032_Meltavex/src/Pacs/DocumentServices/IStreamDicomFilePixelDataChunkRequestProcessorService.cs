using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Processes requests for chunks of pixel data.
    /// </summary>
    public interface IStreamDicomFilePixelDataChunkRequestProcessorService : IRequestProcessorService<StreamDicomFilePixelDataChunkRequest>
    {
    }
}
