#region Using Directives

using System;
using Meltavex.Pacs.ComponentModel;

#endregion

namespace Meltavex.Pacs.DocumentServices
{
    #region UnloadDicomFile Class

    /// <summary>
    /// The Executable task for unloading a DicomFile.
    /// </summary>
    public sealed class UnloadDicomFile : Executable<UnloadDicomFileParams>, IUnloadDicomFile
    {
        #region Constructors and Destructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public UnloadDicomFile()
        {
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// This is where the actual unloading of the file happens.
        /// </summary>
        /// <param name="execParams">The parameters for this task.</param>
        protected override void OnExecute(UnloadDicomFileParams execParams)
        {
            #region Validation

            // Null parameters or a null file throw, reporting a bad request rather than doing
            // nothing.
            if (execParams == null)
            {
                throw new ArgumentNullException("execParams");
            }

            if (execParams.DicomFile == null)
            {
                throw new InvalidOperationException("No Dicom file specified to unload.");
            }

            #endregion

            // Unloading an already unloaded file is skipped, so repeated unload requests are
            // harmless.
            if (!execParams.DicomFile.IsUnloaded)
            {
                execParams.DicomFile.Unload();
            }
        }

        #endregion
    }

    #endregion
}
