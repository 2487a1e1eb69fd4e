/*
 * Request for patient studies matching filter data, limited by a study cap, with callbacks for the
 * results and for errors.
 */
using System;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies
{
    public class PatientStudyData
    {
        public int MaxStudies { get; set; }
        public FilterData Filter;
        public Action<object> SendResults;
        public Action<object> ErrorAction;
    }
}
