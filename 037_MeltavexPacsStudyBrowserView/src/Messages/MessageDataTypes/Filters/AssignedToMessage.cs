/*
 * Carries a user name for an assigned-to filter of a given type on a filter list, plus a callback
 * the handler can invoke to revert the setting.
 */
using System;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public class AssignedToMessage
    {
        public StudyFilterType FilterType;
        public FilterListViewModel FilterList;
        public string UserName;
        public Action RevertSettingCallback;
    }
}
