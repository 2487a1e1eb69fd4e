/*
 * Request for studies related to one study, with result and error callbacks and an integer
 * context.
 */
using System;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies
{
    public class RelatedStudyData
    {
        public BrowserStudyModel Study;
        public Action<object> SendResults;
        public Action<object> ErrorAction;
        public int Context;
    }
}
