#region Using Directives

using Meltavex.Common.DicomData;
using Meltavex.Pacs.ComponentModel;

#endregion

namespace Meltavex.Pacs.DocumentServices
{
    #region SaveDicomFile Class

    /// <summary>
    /// The Executable task for saving data to a DicomFile.
    /// </summary>
    public sealed class SaveDicomFile : Executable<SaveDicomFileParams>, ISaveDicomFile
    {
        #region Constructors and Destructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SaveDicomFile()
        {
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// This is where the actual saving of the data happens.
        /// </summary>
        /// <param name="execParams">The parameters for this task.</param>
        protected override void OnExecute(SaveDicomFileParams execParams)
        {
            // Only a trace line is written; no data is written to any file here.
            base.Trace(string.Format("Executing Dicom file save request: {0}.", execParams.ToString()));
        }
        #endregion
    }

    #endregion
}
