/*
 * Names the messages passed within the patient history view. Members take implicit values from 0,
 * so PatientHistoryDoubleClicked is 0 and FindRelatedStudies is 16, and inserting a member shifts
 * every later value.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public enum PatientHistoryInternalMessages
    {
        PatientHistoryDoubleClicked,
        PatientHistoryStudySelected,
        ProcessSelectedStudies,
        CDModeKnown,
        UnRegisterMessages,
        StudySelected,
        ProcessSelectedSeries,
        OpenImagesSelected,
        ThumbnailsDragDropInternal,
        SeriesSelected,
        SeriesImageViewSelected,
        PatientHistoryGroupByChanged,
        PrimaryStudyAvailable,
        StudyOpened,
        SelectAll,
        RetrieveExtendedPatientHistory,
        FindRelatedStudies,
    }
}
