using Meltavex.Common.DicomData;
using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Request to the <see cref="UnloadDicomFileRequestProcessorService"/> service.
    /// </summary>
    public sealed class DicomFileUnloadRequest : Request
    {
        private UnloadDicomFileParams _p;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DicomFileUnloadRequest()
            : base()
        {
            // The params are created here so the forwarding property never meets a null.
            _p = new UnloadDicomFileParams();
        }
            
        /// <summary>
        /// Gets or sets <see cref="DicomFile"/> for removal from the cache.
        /// </summary>
        public DicomFile DicomFile
        {
            // The file passed to the unload service.
            get { return _p.DicomFile; }
            set { _p.DicomFile = value; }
        }

        /// <summary>
        /// Gets the parameters for the <see cref="UnloadDicomFile"/> service.
        /// </summary>
        /// <value>A <see cref="UnloadDicomFileParams"/> object.</value>
        public override object ExecutableParameters
        {
            get { return _p; }
        }
    }
}
