#region Using Directives

using Meltavex.Pacs.ComponentModel;

#endregion

namespace Meltavex.Pacs.DocumentServices
{
    #region IUnloadDicomFileRequestProcessorService Interface

    internal interface IUnloadDicomFileRequestProcessorService : IRequestProcessorService<DicomFileUnloadRequest>
    {
    }

    #endregion

    #region UnloadDicomFileRequestProcessorService Class

    /// <summary>
    /// UnloadDicomFile request processor.  This is a custom request processor for multiple reasons:
    /// 1. so we can unload as quickly as possible
    /// </summary>
    public sealed partial class UnloadDicomFileRequestProcessorService : RequestProcessorService<DicomFileUnloadRequest>, IUnloadDicomFileRequestProcessorService
    {
        // The constructor and overrides are in UnloadDicomFileRequestProcessorService.2.cs.
    }

    #endregion
}
