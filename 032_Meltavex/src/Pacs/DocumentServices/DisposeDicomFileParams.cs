using Meltavex.Common.DicomData;
using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Provides information used by the <see cref="DisposeDicomFileRequest"/> service.
    /// </summary>
    public sealed class DisposeDicomFileParams : ExecutableParams
    {
        /// <summary>
        /// The file that the dispose service is to release.
        /// </summary>
        private DicomFile _df;

        /// <summary>
        /// Gets or sets a value for the DicomFile that you want to dispose.
        /// </summary>
        public DicomFile DicomFile
        {
            get { return _df; }
            set { _df = value; }
        }
    }
}
