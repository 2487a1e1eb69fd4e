/*
 * One sort key, a column name plus a direction; it is marked serializable because the serializable
 * grid preferences hold it.
 */
using System;
using System.ComponentModel;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting
{
    [Serializable]
    public class SortingData
    {
        public string SortColumn;
        public ListSortDirection Direction;
    }
}
