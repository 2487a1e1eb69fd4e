using System;
using System.Collections;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Sorts ListView items by one column and, on a tie, by an optional second one. Subclasses
    /// override CompareColumn for the columns that do not sort by their text.
    /// </summary>
    public class ListViewItemComparer : IComparer
    {
        private readonly int _column;
        private readonly bool _ascending;
        private readonly int _secondaryColumn = -1;
        private readonly bool _secondaryAscending;

        public ListViewItemComparer(int column, bool ascending)
        {
            _column = column;
            _ascending = ascending;
        }

        public ListViewItemComparer(int column, bool ascending, int secondaryColumn, bool secondaryAscending)
            : this(column, ascending)
        {
            _secondaryColumn = secondaryColumn;
            _secondaryAscending = secondaryAscending;
        }

        public int Compare(object x, object y)
        {
            ListViewItem item1 = (ListViewItem)x;
            ListViewItem item2 = (ListViewItem)y;
            int comparison = CompareColumn(item1, item2, _column, _ascending);
            if (comparison == 0 && _secondaryColumn >= 0)
            {
                comparison = CompareColumn(item1, item2, _secondaryColumn, _secondaryAscending);
            }
            return comparison;
        }

        /// <summary>
        /// Compares the column's text, ignoring case. An item with fewer sub-items reads as empty.
        /// </summary>
        protected virtual int CompareColumn(ListViewItem item1, ListViewItem item2, int column, bool ascending)
        {
            return (ascending ? 1 : -1) * String.Compare(ColumnText(item1, column), ColumnText(item2, column), StringComparison.CurrentCultureIgnoreCase);
        }

        private static string ColumnText(ListViewItem item, int column)
        {
            return column < item.SubItems.Count ? item.SubItems[column].Text : String.Empty;
        }
    }
}
