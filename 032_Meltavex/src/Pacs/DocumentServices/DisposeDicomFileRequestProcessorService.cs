/*
 * Declares the processor that runs each DisposeDicomFileRequest by creating a DisposeDicomFile
 * task. It allows one request at a time and gets its request ordering from the
 * IDisposeDicomFileRequestPrioritizer service.
 */
#region Using Directives

using Meltavex.Pacs.ComponentModel;

#endregion

namespace Meltavex.Pacs.DocumentServices
{
    #region IDisposeDicomFileRequestProcessorService Interface

    /// <summary>
    /// Adds no members; it only gives this processor a distinct type to register under.
    /// </summary>
    internal interface IDisposeDicomFileRequestProcessorService : IRequestProcessorService<DisposeDicomFileRequest>
    {
    }

    #endregion

    #region DisposeDicomFileRequestProcessorService Class

    /// <summary>
    /// DisposeDicomFile request processor.  This is a custom request processor for multiple reasons:
    /// 1. so we can dispose as quickly as possible
    /// </summary>
    public sealed class DisposeDicomFileRequestProcessorService : RequestProcessorService<DisposeDicomFileRequest>, IDisposeDicomFileRequestProcessorService
    {
        #region Constructors and Destructor

        public DisposeDicomFileRequestProcessorService()
        {
            this.Name = "Dispose Dicom files";
            // Only one dispose request executes at a time.
            this.MaximumSimultaneousExecutingRequests = 1;
        }

        #endregion

        #region Overrides

        public override IRequestPrioritizer RequestPrioritizer
        {
            // Looked up on each access rather than cached in a field.
            get { return this.GetService<IDisposeDicomFileRequestPrioritizer>(); }
        }

        protected override IExecutable CreateExecutable()
        {
            // Each request gets its own DisposeDicomFile instance.
            return new DisposeDicomFile();
        }

        protected override void RegisterServices()
        {
            base.RegisterServiceInterface(typeof(IDisposeDicomFileRequestProcessorService));
        }

        #endregion
    }

    #endregion
}
