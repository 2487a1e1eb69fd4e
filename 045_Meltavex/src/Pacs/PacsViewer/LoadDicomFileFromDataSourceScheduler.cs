using System.Collections.Generic;
using System.Linq;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Requests;
using Meltavex.Pacs.PacsViewer.Interfaces;
using Meltavex.Pacs.PacsViewer.Helpers;
using Meltavex.Pacs.RequestProcessor;

namespace Meltavex.Pacs.PacsViewer
{
    /// <summary>
    /// This LoadDicomFileFromDataSourceScheduler is a request scheduler for the  
    /// LoadDicomFileFromDataSourceExecutionContext, which dictates how our LoadDicomFileFromDataSourceRequest
    /// requests are to be handled.
    /// 
    /// Processing each request amounts to actually loading the given image data file.
    /// </summary>
    sealed class LoadDicomFileFromDataSourceScheduler : Model, ILoadDicomFileFromDataSourceRequestScheduler
    {
        private DicomFileLoadSchedulerStudyController _loadSchedulerStudyController;
        private RequestExecutionContextFileLoadSourceController _executionContextFileLoadSourceController;

        /// <summary>
        /// Builds the study controller and the per-context source controller from the app's I/O
        /// thread settings.
        /// </summary>
        public LoadDicomFileFromDataSourceScheduler()
        {
            // Decide how many I/O threads we'll use for each file source.
            uint numNetworkThreads = (uint)App.Instance.AppSettings.NumIOThreads;
            uint numLocalIoThreads = (uint)App.Instance.AppSettings.NumNetworkIOThreads;

            // A setting of 0 is raised to 1, so each file load source always gets at least one I/O
            // thread.
            if (numNetworkThreads == 0)
            {
                numNetworkThreads = 1;
            }

            if (numLocalIoThreads == 0)
            {
                numLocalIoThreads = 1;
            }

            _loadSchedulerStudyController = new DicomFileLoadSchedulerStudyController();
            _executionContextFileLoadSourceController = new RequestExecutionContextFileLoadSourceController(numNetworkThreads, numLocalIoThreads);
        }

        /// <summary>
        /// Disposes both controllers and drops the references; the scheduler cannot serve requests
        /// after this.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _loadSchedulerStudyController.Dispose();
                _loadSchedulerStudyController = null;

                _executionContextFileLoadSourceController.Dispose();
                _executionContextFileLoadSourceController = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Studies added here are what the study controller picks documents from in GetNextRequest.
        /// </summary>
        public void AddLoadingStudy(StudyDocumentViewModel study)
        {
            _loadSchedulerStudyController.AddStudy(study);
        }

        public void RemoveLoadingStudy(StudyDocumentViewModel study)
        {
            _loadSchedulerStudyController.RemoveStudy(study);
        }

        /// <summary>
        /// Picks the pending request for the next document from this execution context's file load
        /// source. Returns null when no document is left in either source, or when no pending
        /// request matches the chosen document.
        /// </summary>
        IRequest IRequestScheduler.GetNextRequest(IEnumerable<IRequest> requests, IRequestExecutionContext executionContext)
        {
            FileLoadSource fileLoadSource = _executionContextFileLoadSourceController.GetFileLoadSource(executionContext);

            Trace("GetNextRequest", string.Format("Getting next request for {0} FileLoadSource execution context {1}.", fileLoadSource.ToString(), executionContext.ID));

            DicomFileDocument nextDocumentToLoad = _loadSchedulerStudyController.GetNextDicomFileDocumentToLoad(fileLoadSource);

            // If the scheduler does not have any more images to load from the intended source, check for more do load from the other source.
            if (nextDocumentToLoad == null)
            {
                // Falling back to the other source keeps this context's threads busy once its own
                // source runs dry.
                FileLoadSource alternateFileLoadSource = _executionContextFileLoadSourceController.GetAlternateFileLoadSource(fileLoadSource);
                nextDocumentToLoad = _loadSchedulerStudyController.GetNextDicomFileDocumentToLoad(alternateFileLoadSource);
            }

            IRequest nextRequest = null;

            if (nextDocumentToLoad != null)
            {
                // Only LoadDicomFileFromDataSourceRequest items are considered, and the first one
                // whose SOP instance UID equals the document's instance UID is returned.
                nextRequest = requests.FirstOrDefault(o =>
                {
                    var loadRequest = o as LoadDicomFileFromDataSourceRequest;
                    return loadRequest != null && loadRequest.SOPInstanceUID == nextDocumentToLoad.InstanceUID;
                });
            }

            return nextRequest;
        }

        /// <summary>
        /// Logs a verbose trace line, "method: message", through OnLogRequest while IsTracingEnabled
        /// is on.
        /// </summary>
        private void Trace(string method, string message)
        {
            if (IsTracingEnabled)
            {
                OnLogRequest(new LogRequestEventArgs(string.Format("{0}: {1}", method, message), LogLevel.Verbose, null));
            }
        }
    }
}
