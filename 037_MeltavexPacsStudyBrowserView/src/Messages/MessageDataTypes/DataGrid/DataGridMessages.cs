/*
 * Messages about one data grid, picked by its grid type: one carries the first and second sort
 * priorities, the other the grid's full column layout list.
 */
using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.DataGrid
{
    public class GridSortOrderMessage
    {
        public DataGridTypeEnum DataGridType;
        public SortingData FirstPriority;
        public SortingData SecondPriority;
    }

    public class GridLayoutChangeMessage
    {
        public List<ColumnInfo> ColumnLayout;
        public DataGridTypeEnum DataGridType;
    }
}
