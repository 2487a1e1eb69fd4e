/*
 * Builds a four-column list of DICOM element rows and drives column clicks through a subclass that
 * exposes the protected OnColumnClick. The tests check sorting, number-aware ordering, the
 * non-sortable case and grouping by one column's text.
 */
using System.Linq;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;
using Xunit;

namespace Meltavex.Tests.WindowsControls
{
    [Collection("WinForms")]
    public class ListViewExTests
    {
        // Rows as the DICOM viewer fills them: name, tag, VR, value.
        private static ListViewEx ElementList(bool sortable)
        {
            // It starts ungrouped with GroupByColumn -1. The control is created before the columns
            // and items are added.
            var list = new ClickableListViewEx { View = View.Details, Sortable = sortable, GroupByColumn = -1, ShowGroups = false };
            list.CreateControl();
            list.Columns.AddRange(new[] { new ColumnHeader { Text = "Name" }, new ColumnHeader { Text = "Tag" }, new ColumnHeader { Text = "VR" }, new ColumnHeader { Text = "Value" } });
            list.Items.Add(new ListViewItem(new[] { "Patient's Name", "(0010,0010)", "PN", "DOE^JOHN" }));
            list.Items.Add(new ListViewItem(new[] { "Modality", "(0008,0060)", "CS", "CT" }));
            list.Items.Add(new ListViewItem(new[] { "Patient ID", "(0010,0020)", "LO", "12" }));
            list.Items.Add(new ListViewItem(new[] { "Rows", "(0028,0010)", "US", "512" }));
            return list;
        }

        private static string[] Column(ListView list, int column)
        {
            return list.Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToArray();
        }

        [Fact]
        public void ColumnClickSortsByThatColumnAndSecondClickReverses()
        {
            // The cast holds because ElementList always builds a ClickableListViewEx.
            var list = (ClickableListViewEx)ElementList(true);

            list.Click(1);
            // The first click sorts ascending by the tag text.
            Assert.Equal(new[] { "(0008,0060)", "(0010,0010)", "(0010,0020)", "(0028,0010)" }, Column(list, 1));

            list.Click(1);
            // A second click on the same column reverses the order.
            Assert.Equal(new[] { "(0028,0010)", "(0010,0020)", "(0010,0010)", "(0008,0060)" }, Column(list, 1));
        }

        [Fact]
        public void NumbersSortAsNumbers()
        {
            var list = (ClickableListViewEx)ElementList(true);
            list.Items[0].SubItems[3].Text = "3";
            list.Items[1].SubItems[3].Text = "100";

            list.Click(3);

            // Text order would give "100", "12", "3", "512"; a numeric comparison puts 3 before 12
            // before 100 before 512.
            Assert.Equal(new[] { "3", "12", "100", "512" }, Column(list, 3));
        }

        [Fact]
        public void ColumnClickLeavesOrderWhenNotSortable()
        {
            var list = (ClickableListViewEx)ElementList(false);

            list.Click(0);

            // With Sortable false the rows keep their insertion order.
            Assert.Equal(new[] { "Patient's Name", "Modality", "Patient ID", "Rows" }, Column(list, 0));
        }

        [Fact]
        public void GroupByColumnGroupsItemsByThatColumnsText()
        {
            var list = ElementList(true);
            // Changing the Rows VR to "CS" puts two items, Modality and Rows, under one VR.
            list.Items[3].SubItems[2].Text = "CS";

            list.GroupByColumn = 2;

            Assert.True(list.ShowGroups);
            // Groups come out ordered by header, and items inside a group keep their list order.
            Assert.Equal(new[] { "CS", "LO", "PN" }, list.Groups.Cast<ListViewGroup>().Select(g => g.Header).ToArray());
            Assert.Equal(new[] { "Modality", "Rows" }, list.Groups[0].Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());

            // Setting -1 removes every group and clears each item's Group.
            list.GroupByColumn = -1;

            Assert.Empty(list.Groups);
            Assert.All(list.Items.Cast<ListViewItem>(), i => Assert.Null(i.Group));
        }

        private class ClickableListViewEx : ListViewEx
        {
            public void Click(int column)
            {
                OnColumnClick(new ColumnClickEventArgs(column));
            }
        }
    }
}
