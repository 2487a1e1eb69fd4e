/*
 * Carries an advanced worklist together with the name it had before the change.
 */
using Meltavex.Pacs.StudyBrowserView.Models.Filters;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public class FilterWorklistUpdate
    {
        public AdvancedWorklist Worklist;
        public string OldName;
    }
}
