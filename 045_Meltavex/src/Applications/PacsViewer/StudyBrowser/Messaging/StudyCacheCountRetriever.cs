using System.Collections.Generic;
using System.IO;
using Meltavex.Libraries;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using System.Threading.Tasks;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Messaging
{
    /// <summary>
    /// Counts the files in each study's local cache folder and publishes the count as the study's
    /// "CacheCount" property.
    /// </summary>
    public static class StudyCacheCountRetriever
    {
        /// <summary>
        /// Registration for all of the messages that this handler handles.
        /// </summary>
        public static void RegisterForMessages()
        {
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.BlendedSeriesResults, OnStudyResultsReceived);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.NonBlendedSeriesResults, OnStudyResultsReceived);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.PatientHistoryResults, OnStudyResultsReceived);
            // New extra data and selection changes update one study at once; result lists are
            // batched into one update.
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.NewExtraData, OnSelectedStudyChanged);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.SelectedPatientStudiesChanged, OnSelectedStudyChanged);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.SelectedSeriesChanged, OnSelectedStudyChanged);
        }

        /// <summary>
        /// Catch the notification that series map data is needed.  Make the request
        /// and package the results.
        /// </summary>
        /// <param name="obj">Must be a BrowserStudyModel that holds the study information
        /// that needs to be updated.</param>
        private static void OnSelectedStudyChanged(object obj)
        {
            var study = obj as BrowserStudyModel;
            if (study != null)
            {
                // A null list makes the update be sent at once, not collected.
                Task.Factory.StartNew(() => GetCacheCountForStudy(study, null));
            }
        }

        /// <summary>
        /// Catch the notification that new study data has been fetched.  This data can
        /// come from pretty much any type of query, and we want to make sure the cache counts
        /// are in sync for these new studies.  
        /// </summary>
        /// <param name="obj">Must be a collection of BrowserStudyModel objects that represent the
        /// new study data that has been located.</param>
        private static void OnStudyResultsReceived(object obj)
        {
            // Messages that do not carry a study collection are ignored.
            var studies = obj as IEnumerable<BrowserStudyModel>;
            if (studies != null)
            {
                Task.Factory.StartNew(() => GetCacheCountForStudies(studies));
            }
        }

        /// <summary>
        /// Calculate the cache counts for each of the studies in the provided list.  
        /// </summary>
        /// <param name="studies">The studies to calculate counts for.</param>
        private static void GetCacheCountForStudies(IEnumerable<BrowserStudyModel> studies)
        {
            var pendingUpdates = new List<StudyPropertyUpdate>();

            foreach (var study in studies)
            {
                GetCacheCountForStudy(study, pendingUpdates);
            }

            // One message carries the updates for every study in the batch; the list is sent even
            // when it is empty.
            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.UpdateStudyProperty, pendingUpdates);
            
        }

        /// <summary>
        /// Calculate the cache count for a single given study.  
        /// </summary>
        /// <param name="study">The study to calculate a count for.</param>
        /// <param name="messageList">The list that new messages will be stored into.
        /// If null, they are fired immediately.</param>
        private static void GetCacheCountForStudy(BrowserStudyModel study, List<StudyPropertyUpdate> messageList)
        {
            // The folder name comes from patient group, patient ID and study UID, matching the key
            // used in the update below.
            var cacheDir = DicomFileSystem.Instance.CreateCacheFolderName(study.PatientGroup, 
                                                                          study.PatientId, 
                                                                          study.StudyUID);
            var count = 0;
            // A missing cache folder gives a count of 0 instead of an exception.
            if (Directory.Exists(cacheDir))
            {
                var directoryInformation = new DirectoryInfo(cacheDir);
                // Only the top folder is searched for DICOM files; PDFs are added on top, e.g. 10
                // images and 2 PDFs give 12.
                count = directoryInformation.GetFiles(string.Format(Strings.R_StudyBrowserControl0026, DicomFileSystem.Instance.DicomFileExtension), SearchOption.TopDirectoryOnly).Length;
                var files = directoryInformation.GetFiles("*.pdf");

                count += files.Length;
            }

            var message = new StudyPropertyUpdate(new UniqueStudyIdentifier{StudyUID = study.StudyUID, PatientGroup = study.PatientGroup}, "CacheCount", count);
            if (messageList != null)
            {
                messageList.Add(message);
            } else
            {
                StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.UpdateStudyProperty, message);
            }
        }
    }
}
