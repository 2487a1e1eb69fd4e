using System.Collections;
using System.ComponentModel;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting;

namespace Meltavex.Pacs.StudyBrowserView.Sorting
{
    /// <summary>
    /// Orders grid rows by two prioritised columns. A column is named by the property that the
    /// grid column's SortMemberPath gives; a name the row has no property for compares as equal.
    /// </summary>
    public abstract class SortPriorityComparer : IComparer
    {
        public SortingData FirstSortOrder { get; private set; }

        public SortingData SecondSortOrder { get; private set; }

        /// <summary>
        /// The column just clicked becomes the first priority. The former first priority moves to
        /// second unless it was the same column, whose direction is then only replaced.
        /// </summary>
        public void ChangeSortPriority(SortingData sortData)
        {
            if (sortData == null)
            {
                return;
            }
            if (FirstSortOrder != null && FirstSortOrder.SortColumn != sortData.SortColumn)
            {
                SecondSortOrder = FirstSortOrder;
            }
            FirstSortOrder = sortData;
        }

        public void SetPriority(SortingData firstPriority, SortingData secondPriority)
        {
            FirstSortOrder = firstPriority;
            SecondSortOrder = secondPriority;
        }

        public virtual int Compare(object x, object y)
        {
            var result = CompareBy(FirstSortOrder, x, y);
            if (result == 0)
            {
                result = CompareBy(SecondSortOrder, x, y);
            }
            return result;
        }

        private static int CompareBy(SortingData sortData, object x, object y)
        {
            if (sortData == null || string.IsNullOrEmpty(sortData.SortColumn) || x == null || y == null)
            {
                return 0;
            }
            var xProperty = x.GetType().GetProperty(sortData.SortColumn);
            var yProperty = y.GetType().GetProperty(sortData.SortColumn);
            if (xProperty == null || yProperty == null)
            {
                return 0;
            }
            var result = Comparer.Default.Compare(xProperty.GetValue(x, null), yProperty.GetValue(y, null));
            return sortData.Direction == ListSortDirection.Descending ? -result : result;
        }
    }
}
