/*
 * Bundles a study and an integer context with callbacks for clearing thumbnails, reporting
 * retrieval, delivering each available thumbnail, and reporting failure.
 */
using System;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.SeriesImages
{
    public class SeriesImagesCallbacks
    {
        public int Context;
        public BrowserStudyModel Study;
        public Action<object> ClearThumbnails;
        public Action<object> NotifyRetrieving;
        public Action<object> ThumbnailAvailable;
        public Action<object> RetrievalFailed;
    }
}
