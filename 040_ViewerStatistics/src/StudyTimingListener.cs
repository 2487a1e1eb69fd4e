/*
 * Measures the time between successive DICOM file loads while a study is open. When the study
 * closes, its mean is folded into a running average per modality, and that average is logged.
 * Opening a study creates an entry keyed by study UID, and each file load for that UID restarts
 * its stopwatch. Closing the study moves its average into the modality and removes the entry.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Meltavex.Pacs.Documents.Messaging;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.ViewerStatistics.StatHelpers;
using Meltavex.Pacs.ViewerStatistics.Mediators;
using Meltavex.Pacs.ViewerStatistics.Logging;

internal class StudyTimingListener
{
    private readonly Dictionary<string, StudyAverage> mCurrentStudyAverages = new Dictionary<string, StudyAverage>();
    private readonly Dictionary<string, ModalityAverage> mModalityImageCreationAverages = new Dictionary<string, ModalityAverage>();

    public void RegisterHandlers()
    {
        StudyEventsMediator.Instance.Register(StudyEventsMessages.OpenStudy, OnStudyOpenTime);
        StudyEventsMediator.Instance.Register(StudyEventsMessages.CloseStudy, OnStudyCloseTime);
        DicomFileMediator.Instance.Register(DicomFileMessages.DicomFileLoaded, OnDicomFilesLoaded);
    }

    private void OnStudyOpenTime(object data)
    {
        var studyModel = data as BrowserStudyModel;
        if (studyModel != null)
        {
            // The stopwatch is created stopped. Reopening the same UID replaces the entry, and any
            // earlier timing is lost.
            mCurrentStudyAverages[studyModel.StudyUID] = new StudyAverage() { Average = new TimeAverage(), Modality = studyModel.Modality, StudyUID = studyModel.StudyUID, Timer = new Stopwatch() };
        }
    }
    private void OnDicomFilesLoaded(object data)
    {
        var dicomFileInfo = data as DicomFileLoadedMessage;
        if (dicomFileInfo != null)
        {
            if (mCurrentStudyAverages.ContainsKey(dicomFileInfo.StudyUID))
            {
                var current = mCurrentStudyAverages[dicomFileInfo.StudyUID];
                // On the first load the stopwatch has never run, so the count of 1 skips it. With
                // loads at 0 s, 2 s and 5 s, the second load adds 2 s and the third adds 3 s,
                // giving an average of 2.5 s.
                var newImageCreationTime = current.Timer.Elapsed;
                ++current.Count;
                if (current.Count > 1)
                {
                    current.Average.AddTime(newImageCreationTime);
                }
                current.Timer.Reset();
                current.Timer.Start();
            }
        }
    }

    private void OnStudyCloseTime(object data)
    {
        var studyModel = data as BrowserStudyModel;
        if (studyModel != null)
        {
            if (mCurrentStudyAverages.ContainsKey(studyModel.StudyUID))
            {
                if (!mModalityImageCreationAverages.ContainsKey(studyModel.Modality))
                {
                    mModalityImageCreationAverages[studyModel.Modality] = new ModalityAverage()
                    {
                        Average = new TimeAverage(),
                        Modality = studyModel.Modality
                    };
                }

                if (mModalityImageCreationAverages.ContainsKey(studyModel.Modality))
                {
                    // Each study counts once, whatever its image count. Study means of 2 s and 4 s
                    // give a modality average of 3 s. A study with fewer than two loads adds
                    // TimeSpan.Zero.
                    mModalityImageCreationAverages[studyModel.Modality].Average.AddTime(mCurrentStudyAverages[studyModel.StudyUID].Average.AverageTime);
                    mCurrentStudyAverages.Remove(studyModel.StudyUID);
                    // The updated modality average is logged every time a study of that modality
                    // closes.
                    Logger.Instance.Log(MessageTypes.StudyOpenCloseStatistics, string.Format("Average Image Time Load Time for Modality {0} is {1}", studyModel.Modality, mModalityImageCreationAverages[studyModel.Modality].Average.AverageTime));
                }
            }
        }
    }
}
