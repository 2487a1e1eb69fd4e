using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// ListView that sorts by the clicked column (a second click on the same column reverses the
    /// order) and can group its items by the text of one column. With ShowGroupByItem, a right click
    /// on a list without its own context menu offers the columns to group by, less those in
    /// GroupByColumnsExcludeList.
    /// </summary>
    public class ListViewEx : ListView
    {
        private bool sortable;
        private int sortColumn = -1;
        private int groupByColumn = -1;
        private HorizontalAlignment groupByAlignment = HorizontalAlignment.Left;
        private List<int> groupByColumnsExcludeList = new List<int>();
        private bool showGroupByItem;
        private ContextMenuStrip contextMenuGrouping;


        /// <summary>
        /// When true, clicking a column header sorts the items by that column.
        /// </summary>
        public bool Sortable
        {
            get
            {
                return this.sortable;
            }
            set
            {
                this.sortable = value;
            }
        }


        /// <summary>
        /// Index of the column whose text names each item's group; -1 for no grouping.
        /// </summary>
        public int GroupByColumn
        {
            get
            {
                return this.groupByColumn;
            }
            set
            {
                this.groupByColumn = value;
                this.RegroupItems();
            }
        }


        public HorizontalAlignment GroupByAlignment
        {
            get
            {
                return this.groupByAlignment;
            }
            set
            {
                this.groupByAlignment = value;
                foreach (ListViewGroup group in this.Groups)
                {
                    group.HeaderAlignment = value;
                }
            }
        }


        /// <summary>
        /// Columns the grouping menu does not offer.
        /// </summary>
        public IEnumerable<int> GroupByColumnsExcludeList
        {
            get
            {
                return this.groupByColumnsExcludeList;
            }
            set
            {
                this.groupByColumnsExcludeList = value == null ? new List<int>() : new List<int>(value);
            }
        }


        public bool ShowGroupByItem
        {
            get
            {
                return this.showGroupByItem;
            }
            set
            {
                this.showGroupByItem = value;
            }
        }


        /// <summary>
        /// Menu shown for grouping; when null the list builds one from its columns.
        /// </summary>
        public ContextMenuStrip ContextMenuGrouping
        {
            get
            {
                return this.contextMenuGrouping;
            }
            set
            {
                this.contextMenuGrouping = value;
            }
        }


        /// <summary>
        /// Hides a column by giving it no width, or shows it again with the given width.
        /// </summary>
        public void SetColumnVisibility(ColumnHeader column, bool visible, int width)
        {
            column.Width = visible ? width : 0;
        }


        /// <summary>
        /// Puts every item into the group named by its text in GroupByColumn, or takes all groups
        /// away when GroupByColumn is -1.
        /// </summary>
        public void RegroupItems()
        {
            this.BeginUpdate();
            try
            {
                foreach (ListViewItem item in this.Items)
                {
                    item.Group = null;
                }
                this.Groups.Clear();
                if (this.groupByColumn >= 0)
                {
                    SortedDictionary<string, ListViewGroup> groups = new SortedDictionary<string, ListViewGroup>(StringComparer.CurrentCultureIgnoreCase);
                    foreach (ListViewItem item in this.Items)
                    {
                        string name = this.GroupName(item);
                        if (!groups.ContainsKey(name))
                        {
                            ListViewGroup group = new ListViewGroup(name, name);
                            group.HeaderAlignment = this.groupByAlignment;
                            groups.Add(name, group);
                        }
                    }
                    foreach (ListViewGroup group in groups.Values)
                    {
                        this.Groups.Add(group);
                    }
                    foreach (ListViewItem item in this.Items)
                    {
                        item.Group = groups[this.GroupName(item)];
                    }
                    this.ShowGroups = true;
                }
            }
            finally
            {
                this.EndUpdate();
            }
        }


        private string GroupName(ListViewItem item)
        {
            return this.groupByColumn < item.SubItems.Count ? item.SubItems[this.groupByColumn].Text : string.Empty;
        }


        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);

            if (!this.sortable)
            {
                return;
            }
            if (e.Column == this.sortColumn && this.Sorting == SortOrder.Ascending)
            {
                this.Sorting = SortOrder.Descending;
            }
            else
            {
                this.Sorting = SortOrder.Ascending;
            }
            this.sortColumn = e.Column;
            this.ListViewItemSorter = new ColumnComparer(e.Column, this.Sorting);
            this.Sort();
        }


        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.Button == MouseButtons.Right && this.showGroupByItem && this.ContextMenuStrip == null)
            {
                ContextMenuStrip menu = this.contextMenuGrouping ?? this.BuildGroupingMenu();
                menu.Show(this, e.Location);
            }
        }


        private ContextMenuStrip BuildGroupingMenu()
        {
            DisposingContextMenuStrip menu = new DisposingContextMenuStrip();
            ToolStripMenuItem none = new ToolStripMenuItem("(None)");
            none.Checked = this.groupByColumn < 0;
            none.Click += delegate { this.GroupByColumn = -1; this.ShowGroups = false; };
            menu.Items.Add(none);
            foreach (ColumnHeader column in this.Columns)
            {
                int index = column.Index;
                if (this.groupByColumnsExcludeList.Contains(index))
                {
                    continue;
                }
                ToolStripMenuItem item = new ToolStripMenuItem(column.Text);
                item.Checked = index == this.groupByColumn;
                item.Click += delegate { this.GroupByColumn = index; };
                menu.Items.Add(item);
            }
            return menu;
        }


        /// <summary>
        /// Compares two items by the text of one column: as numbers when both are numbers, else as
        /// text.
        /// </summary>
        private class ColumnComparer : IComparer
        {
            private readonly int column;
            private readonly SortOrder order;


            public ColumnComparer(int column, SortOrder order)
            {
                this.column = column;
                this.order = order;
            }


            public int Compare(object x, object y)
            {
                string a = Text((ListViewItem)x, this.column);
                string b = Text((ListViewItem)y, this.column);
                double na, nb;
                int result;
                if (double.TryParse(a, NumberStyles.Float, CultureInfo.CurrentCulture, out na)
                    && double.TryParse(b, NumberStyles.Float, CultureInfo.CurrentCulture, out nb))
                {
                    result = na.CompareTo(nb);
                }
                else
                {
                    result = string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
                }
                return this.order == SortOrder.Descending ? -result : result;
            }


            private static string Text(ListViewItem item, int column)
            {
                return column < item.SubItems.Count ? item.SubItems[column].Text : string.Empty;
            }
        }
    }
}
