using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.DocumentServices;

/// <summary>
/// A concrete <see cref="RequestProcessorService{T}"/> class that provide for processing
/// requests to the <see cref="StreamDicomFilePixelDataChunk"/> service.
/// </summary>
internal sealed class StreamDicomFilePixelDataChunkProcessorService : RequestProcessorService<StreamDicomFilePixelDataChunkRequest>, IStreamDicomFilePixelDataChunkRequestProcessorService
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    public StreamDicomFilePixelDataChunkProcessorService()
    {
        // Chunk requests are executed one at a time.
        MaximumSimultaneousExecutingRequests = 1;
    }

    /// <summary>
    /// Gets the Request Prioritizer service that is used to determine the priority of the requests added to this service request processor.
    /// </summary>
    public override IRequestPrioritizer RequestPrioritizer
    {
        get
        {
            // The prioritizer is resolved on every access rather than cached.
            return GetService<IStreamDicomFilePixelDataChunkRequestPrioritizer>();
        }
    }

    /// <summary>
    /// Provides an instance of the service.
    /// </summary>
    /// <returns>A new instance of the service.</returns>
    protected override IExecutable CreateExecutable()
    {
        // Each request gets a new executable.
        return new StreamDicomFilePixelDataChunk();          
    }

    #region Protected Methods
    protected override void RegisterServices()
    {
        // Registers only the chunk processor interface, so this instance can be resolved by that
        // interface.
        base.RegisterServiceInterface(typeof(IStreamDicomFilePixelDataChunkRequestProcessorService));
    }



    #endregion Protected Methods
}
