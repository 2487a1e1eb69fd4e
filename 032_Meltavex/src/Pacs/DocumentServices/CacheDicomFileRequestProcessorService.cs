/*
 * Declares the queued request processor that turns each CacheDicomFileRequest into a
 * CacheDicomFile task. It runs one request at a time and gets its ordering from a separate
 * prioritizer service.
 */
#region Using Directives

using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.DocumentServices;

#endregion

namespace Meltavex.Pacs.DocumentServices
{
    #region ICacheDicomFileRequestProcessorService Interface

    /// <summary>
    /// A marker interface with no extra members, registered below so this processor can be found by
    /// its own type.
    /// </summary>
    internal interface ICacheDicomFileRequestProcessorService : IRequestProcessorService<CacheDicomFileRequest>
    {
    }

    #endregion
}

#region CacheDicomFileRequestProcessorService Class

internal sealed class CacheDicomFileRequestProcessorService : RequestProcessorService<CacheDicomFileRequest>, ICacheDicomFileRequestProcessorService
{
    #region Constructors and Destructor

    public CacheDicomFileRequestProcessorService()
    {
        this.Name = "Cache Dicom files";
        // Requests run one at a time, so cache checks and writes do not overlap.
        this.MaximumSimultaneousExecutingRequests = 1;
    }

    #endregion

    #region Overrides

    public override IRequestPrioritizer RequestPrioritizer
    {
        // The prioritizer is fetched through GetService on every access, not stored.
        get { return this.GetService<ICacheDicomFileRequestPrioritizer>(); }
    }

    protected override IExecutable CreateExecutable()
    {
        return new CacheDicomFile();
    }

    protected override void RegisterServices()
    {
        base.RegisterServiceInterface(typeof(ICacheDicomFileRequestProcessorService));
    }
    #endregion
}

#endregion
