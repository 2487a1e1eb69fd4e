using System;

using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.Documents;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Pacs.PacsViewer
{
    #region internal class CloseStudyDocument
    /// <summary>
    /// Cancels, then saves, one study document as an Executable operation.
    /// </summary>
    sealed internal class CloseStudyDocument : Executable<CloseStudyGroupExecParams>
    {
        public CloseStudyDocument() { }

        /// <summary>
        /// Cancels and then saves the study document specified in the StudyDocument property of
        /// CloseStudyGroupExecParams
        /// </summary>
        /// <param name="execParams">The parameters that specify the study document to close</param>
        protected override void OnExecute(CloseStudyGroupExecParams execParams)
        {
            #region Parameter checking
#pragma warning disable 162
            // Both checks throw on the worker thread before the document is touched.
            if (execParams == null) { throw new ArgumentNullException("execParams"); }
            if (execParams.StudyDocument == null) { throw new InvalidOperationException("No study document specified to close."); }
#pragma warning restore 162
            #endregion Parameter checking

            // Close the document on the worker thread
            execParams.StudyDocument.Cancel();
            // Save runs only after Cancel returns. An exception from Cancel skips the save.
            execParams.StudyDocument.Save();
        }
    }
    #endregion internal class CloseStudyDocument

    #region internal class CloseStudyGroupExecParams
    sealed internal class CloseStudyGroupExecParams : ExecutableParams
    {
        /// <summary>
        /// Must be non-null when the operation runs.
        /// </summary>
        public StudyDocumentViewModel StudyDocument { get; set; }
    }
    #endregion internal class CloseStudyGroupExecParams
}
