#region Using Directives

using Meltavex.Pacs.ComponentModel;

#endregion

namespace Meltavex.Pacs.DocumentServices
{
    #region IUnloadDicomFileRequestProcessorService Interface

    internal interface IUnloadDicomFileRequestProcessorService : IRequestProcessorService<UnloadDicomFileRequest>
    {
    }

    #endregion

    #region UnloadDicomFileRequestProcessorService Class

    /// <summary>
    /// UnloadDicomFile request processor.  This is a custom request processor for multiple reasons:
    /// 1. so we can unload as quickly as possible
    /// </summary>
    public sealed class UnloadDicomFileRequestProcessorService : RequestProcessorService<UnloadDicomFileRequest>, IUnloadDicomFileRequestProcessorService
    {
        #region Constructors and Destructor

        public UnloadDicomFileRequestProcessorService()
        {
            this.Name = "Unload Dicom files";
            // Unloads run one at a time.
            this.MaximumSimultaneousExecutingRequests = 1;
        }

        #endregion

        #region Overrides

        public override IRequestPrioritizer RequestPrioritizer
        {
            // Queue order comes from the unload prioritizer service.
            get { return this.GetService<IUnloadDicomFileRequestPrioritizer>(); }
        }

        protected override IExecutable CreateExecutable()
        {
            return new UnloadDicomFile();
        }

        protected override void RegisterServices()
        {
            base.RegisterServiceInterface(typeof(IUnloadDicomFileRequestProcessorService));
        }
        #endregion
    }

    #endregion
}
