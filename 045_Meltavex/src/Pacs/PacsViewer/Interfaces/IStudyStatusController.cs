namespace Meltavex.Pacs.PacsViewer.Interfaces
{
    using Meltavex.Applications.PacsViewer.Controllers.HelperClasses;
    using Meltavex.Applications.PacsViewer.DicomViewer;
    using Meltavex.PACS.Services;
    using System.Windows.Forms;

    /// <summary>
    /// This interface defines the service that is used to manage study status changes such as marking studies reviewed
    /// </summary>
    public interface IStudyStatusController
    {
        /// <summary>
        /// Changes the study status
        /// </summary>
        /// <param name="studyDoc">The study which needs its status changed</param>
        /// <param name="transition">The new study status</param>
        /// <param name="showErrorOnStatusChangeFailure">Whether or not to show an error dialog to the user</param>
        StudyStatusUpdateRejectedException ChangeStudyStatus(StudyDocumentViewModel studyDoc, StudyStatusTransition transition, bool showErrorOnStatusChangeFailure = true);

        /// <summary>
        /// Shows a modal dialog on marking a study reviewed
        /// </summary>
        /// <param name="changeDiagnostics">Information on how to offer to modify the study before marking it reviewed</param>
        /// <param name="studyDoc">The study which needs its status changed</param>
        DialogResult ReviewStudy(StudyDocumentViewModel studyDoc, StatusChangeDiagnostics changeDiagnostics);

        /// <summary>
        /// Check whether the study is already marked as reviewed on study close
        /// </summary>
        void MarkStudyReviewedOnStudyClose(out bool cancelClosingofStudy, StudyDocumentViewModel studyDocument);
    }
}
