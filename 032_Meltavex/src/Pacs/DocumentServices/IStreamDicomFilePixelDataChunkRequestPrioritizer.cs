using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Chooses the next pixel data chunk request.
    /// </summary>
    public interface IStreamDicomFilePixelDataChunkRequestPrioritizer : IRequestPrioritizer
    {
    }
}
