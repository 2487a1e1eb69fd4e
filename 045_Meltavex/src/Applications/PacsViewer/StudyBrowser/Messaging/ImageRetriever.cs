using System;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.PacsViewer.StudyBrowser;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Messaging
{
    /// <summary>
    /// Retrieves the images of the studies chosen in the study browser from their data sources
    /// into the local cache, each study behind a progress window.
    /// </summary>
    public static class ImageRetriever
    {
        public static void Retrieve(PatientStudyItem[] selectedStudies)
        {
            foreach (PatientStudyItem item in selectedStudies)
            {
                PatientStudyInfo study = item.Data;
                Func<string[]> retrieve = () => item.DataSource.PatientData.RetrieveDicomFiles(study.PatientGroup, study.PatientID, study.StudyUID, study.Modality);
                IAsyncResult result = retrieve.BeginInvoke(null, null);
                new AsyncStatusForm(item.ToString(), Strings.ImageRetriever0001, result.AsyncWaitHandle).ShowDialog();
                item.SetCachedData(retrieve.EndInvoke(result).Length);
            }
        }
    }
}
