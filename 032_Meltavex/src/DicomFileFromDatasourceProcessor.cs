using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.DocumentServices;

/// <summary>
/// A concrete <see cref="DicomFileFromDatasourceRequestProcessorService"/> that processes requests
/// with the <see cref="DicomFileFromDatasourceExecutable"/> service.
/// </summary>
internal sealed class DicomFileFromDatasourceProcessor : DicomFileFromDatasourceRequestProcessorService, IStreamDicomFileFromDatasourceRequestProcessorService
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    public DicomFileFromDatasourceProcessor()
    {
        // Only one load runs at a time; this repeats the setting made by the base constructor.
        MaximumSimultaneousExecutingRequests = 1;
    }

    /// <summary>
    /// Provides an instance of the service.
    /// </summary>
    /// <returns>A new instance of the service.</returns>
    protected override IExecutable CreateExecutable()
    {
        // Each request gets a new executable, so no per-request state is shared between
        // executions.
        return new DicomFileFromDatasourceExecutable();
    }
}
