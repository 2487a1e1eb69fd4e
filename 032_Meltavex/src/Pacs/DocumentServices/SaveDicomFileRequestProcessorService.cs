/*
 * Declares the processor for DicomFileSaveRequest, which creates a SaveDicomFile task for each
 * request. It allows one request at a time and orders requests with the
 * ISaveDicomFileRequestPrioritizer service.
 */
#region Using Directives

using Meltavex.Pacs.ComponentModel;

#endregion

namespace Meltavex.Pacs.DocumentServices
{
    #region ISaveDicomFileRequestProcessorService Interface

    /// <summary>
    /// Adds nothing to IRequestProcessorService; it is the type this processor registers under.
    /// </summary>
    internal interface ISaveDicomFileRequestProcessorService : IRequestProcessorService<DicomFileSaveRequest>
    {
    }

    #endregion

    #region SaveDicomFileRequestProcessorService Class

    /// <summary>
    /// Test request processor.
    /// </summary>
    public sealed class SaveDicomFileRequestProcessorService : RequestProcessorService<DicomFileSaveRequest>, ISaveDicomFileRequestProcessorService
    {
        #region Constructors and Destructor

        public SaveDicomFileRequestProcessorService()
        {
            this.Name = "Save Dicom files";
            // Saves run one at a time.
            this.MaximumSimultaneousExecutingRequests = 1;
        }

        #endregion

        #region Overrides

        public override IRequestPrioritizer RequestPrioritizer
        {
            // Resolved through GetService on every read.
            get { return this.GetService<ISaveDicomFileRequestPrioritizer>(); }
        }

        protected override IExecutable CreateExecutable()
        {
            // A new SaveDicomFile is created for each request run.
            return new SaveDicomFile();
        }

        protected override void RegisterServices()
        {
            base.RegisterServiceInterface(typeof(ISaveDicomFileRequestProcessorService));
        }

        #endregion
    }

    #endregion
}
