using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Dicom file unload request processor
    /// </summary>
    public sealed partial class UnloadDicomFileRequestProcessorService : RequestProcessorService<DicomFileUnloadRequest>, IUnloadDicomFileRequestProcessorService
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UnloadDicomFileRequestProcessorService()
        {
            Name = "Unload Dicom files";
            // Only one unload runs at a time.
            MaximumSimultaneousExecutingRequests = 1;
        }

        /// <summary>
        /// Reference to unload request prioritizer
        /// </summary>
        public override IRequestPrioritizer RequestPrioritizer
        {
            // A prioritizer is looked up on every access, and it is null when no
            // IUnloadDicomFileRequestPrioritizer service is registered.
            get { return GetService<IUnloadDicomFileRequestPrioritizer>(); }
        }

        /// <summary>
        /// Create Executable
        /// </summary>
        /// <returns>Unload file executable</returns>
        protected override IExecutable CreateExecutable()
        {
            return new UnloadDicomFile();
        }

        /// <summary>
        /// Register as the unload dicom file service.
        /// </summary>
        protected override void RegisterServices()
        {
            RegisterServiceInterface(typeof(IUnloadDicomFileRequestProcessorService));
        }
    }
}
