using Meltavex.Common.DicomData;
using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Provides information used by an <see cref="ISaveDicomFile"/> service.
    /// </summary>
    public sealed class SaveDicomFileParams : ExecutableParams
    {
        /// <summary>
        /// The file that the save service is to write.
        /// </summary>
        private DicomFile _df;

        #region Public Members

        /// <summary>
        /// Gets or sets a value for the DicomFile to save.
        /// </summary>
        public DicomFile DicomFile
        {
            get { return _df; }
            set { _df = value; }
        }
        #endregion Public Members
    }
}
