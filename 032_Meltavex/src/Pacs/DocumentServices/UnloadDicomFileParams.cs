using Meltavex.Common.DicomData;
using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Provides information used by the <see cref="UnloadDicomFileRequest"/> service.
    /// </summary>
    public class UnloadDicomFileParams : ExecutableParams
    {
        /// <summary>
        /// The file whose cached contents are to be unloaded.
        /// </summary>
        private DicomFile _df;
        /// <summary>
        /// Gets or sets a value for the <see cref="DicomFile"/> object that holds the value to retrieve from the cache.
        /// </summary>
        public DicomFile DicomFile
        {
            get { return _df; }
            set { _df = value; }
        }
        
    }
}
