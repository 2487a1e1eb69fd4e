#region Using Directives

using System;
using Meltavex.Pacs.ComponentModel;

#endregion

namespace Meltavex.Pacs.DocumentServices
{
    #region DisposeDicomFile Class

    /// <summary>
    /// The Executable task for disposing of a DicomFile.
    /// </summary>
    public sealed class DisposeDicomFile : Executable<DisposeDicomFileParams>, IDisposeDicomFile
    {
        #region Constructors and Destructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DisposeDicomFile()
        {
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// This is where the actual unloading of the file happens.
        /// </summary>
        /// <param name="execParams">The parameters for this task.</param>
        protected override void OnExecute(DisposeDicomFileParams execParams)
        {
            #region Validation

            // A missing file is an error rather than a no-op, so a faulty request surfaces through
            // the completion event.
            if (execParams == null)
            {
                throw new ArgumentNullException("execParams");
            }

            if (execParams.DicomFile == null)
            {
                throw new InvalidOperationException("No Dicom file specified to dispose.");
            }

            #endregion

            // Dispose runs even if the file is still loaded; no unload step happens first.
            execParams.DicomFile.Dispose();
        }

        #endregion
    }

    #endregion
}
