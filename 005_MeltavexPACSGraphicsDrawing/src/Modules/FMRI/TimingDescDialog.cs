/*
 * A tool window for editing an fMRI timing description. Its model is td, which holds two lists: a
 * palette of tasks (td.Lists.TaskList) shown in listViewTasks, and an ordered test sequence
 * (td.Lists.TestList) shown in dataGridViewTest. Nearly every handler changes a list in td first,
 * then calls UpdateTaskList or UpdateTestList, which rebuild the controls and store each TaskfMRI
 * in the item's or row's Tag, and later handlers read those Tags back. UpdateTotal compares the
 * test durations with the series length from FmriHelper.DefaultInstance. Saving is allowed only
 * when the two are equal; it writes td.Lists as XML and hands a copy to FmriHelper.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
	public class TimingDescDialog : ToolWindow
	{
        /// <summary>
        /// Created anew on each Add Task click and shown modally; the task list is rebuilt from td
        /// after it closes.
        /// </summary>
        AddTask addTaskWin;
        /// <summary>
        /// The model behind both controls; it is public so it can be filled before the form loads,
        /// and Form1_Load only installs defaults when its Lists is still null.
        /// </summary>
        public TimingDescription td = new TimingDescription();
        /// <summary>
        /// The per-user application data folder; both saving and loading combine file names with
        /// it.
        /// </summary>
        public static string DefaultPath = Application.LocalUserAppDataPath;

		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.ListView listViewTasks;
        private System.Windows.Forms.ColumnHeader Duration;
        private System.Windows.Forms.Button buttonAddTask;
        private System.Windows.Forms.ColumnHeader Description;
        private System.Windows.Forms.Label labelTasks;
        private System.Windows.Forms.DataGridView dataGridViewTest;
        private System.Windows.Forms.Button buttonAddTest;
        private System.Windows.Forms.Label labelTests;
        private System.Windows.Forms.DataGridViewTextBoxColumn DescriptionTest;
        private System.Windows.Forms.DataGridViewTextBoxColumn DurationTest;
        private System.Windows.Forms.Button buttonGridUp;
        private System.Windows.Forms.Button buttonGridDown;
        private System.Windows.Forms.Label labelTestTotal;
        private System.Windows.Forms.Button buttonRemoveTest;
        private System.Windows.Forms.Button buttonSaveTest;
        private System.Windows.Forms.Button buttonRemoveTask;
        private System.Windows.Forms.Label labelTotal;
        private System.Windows.Forms.Button buttonLoadTest;
        private System.Windows.Forms.RadioButton radioButtonSeconds;
        private System.Windows.Forms.RadioButton radioButtonScans;
        private System.Windows.Forms.TextBox textBoxDescription;
        private System.Windows.Forms.TextBox textBoxDuration;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.LinkLabel linkLabelTestName;
        private System.Windows.Forms.TextBox textBoxTestName;
        private System.Windows.Forms.Button buttonByteArray;
        private System.Windows.Forms.Button buttonDuplicate;
        private System.Windows.Forms.Button buttonCancel;
        /// <summary>
        /// A fixed factor for the seconds view, so a duration of 10 is shown as 20 seconds.
        /// </summary>
        private int secondsPerScan = 2;
        /// <summary>
        /// True while durations are shown in scans; it starts true to match radioButtonScans, which
        /// the designer code checks.
        /// </summary>
        private bool scans = true;

        public TimingDescDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// td.Lists must exist before the rebuild calls below, because both dereference it.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            if (td.Lists == null)
            {
                td.InitDefaultTD();
            }
            UpdateTaskList();
            UpdateTestList();
        }

        /// <summary>
        /// Switching radios raises CheckedChanged on both buttons, and only the one now checked
        /// changes state. The grid is made read-only in the seconds view so CellEndEdit never
        /// stores a scaled number into the list.
        /// </summary>
        private void radioButtonSeconds_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonSeconds.Checked == true)
            {
                scans = false;
                dataGridViewTest.ReadOnly = true;
            }
            UpdateTaskList();
            UpdateTestList();
        }

        private void radioButtonScans_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonScans.Checked == true)
            {
                scans = true;
                dataGridViewTest.ReadOnly = false;
            }
            UpdateTaskList();
            UpdateTestList();
        }

        /// <summary>
        /// Flattens td's two-dimensional byte array into doubles in row-major order; for a 2×3
        /// array, b[1,0] lands in d[3].
        /// </summary>
        private void buttonByteArray_Click(object sender, EventArgs e)
        {
            Byte[,] b = td.CalculateByteArray();
            double[] d = new double[b.Length];
            int j = 0;
            for (int i = 0; i < b.GetLength(0); i++)
            {
                for (int k = 0; k < b.GetLength(1); k++)
                {
                    d[j] = (double)b[i, k];
                    j++;
                }
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// ShowDialog blocks until AddTask closes, so the rebuild after it sees any task added
        /// there.
        /// </summary>
        private void buttonAddTask_Click(object sender, EventArgs e)
        {
            addTaskWin = new AddTask();
            addTaskWin.ParentForm1 = this;
            addTaskWin.ShowDialog();
            UpdateTaskList();
        }

        /// <summary>
        /// After the removal the same position is selected again, or the one before it if the last
        /// item went; removing index 2 of 3 leaves 2 items and selects index 1.
        /// </summary>
        private void buttonRemoveTask_Click(object sender, EventArgs e)
        {
            if (listViewTasks.SelectedIndices.Count != 0)
            {
                int index = this.listViewTasks.SelectedIndices[0];
                td.Lists.TaskList.RemoveAt(index);
                UpdateTaskList();
                this.listViewTasks.SelectedIndices.Clear();
                if (listViewTasks.Items.Count > 0)
                {
                    this.listViewTasks.SelectedIndices.Add((index < this.listViewTasks.Items.Count) ? (index) : (index - 1));
                }
                this.listViewTasks.Focus();
            }
        }

        /// <summary>
        /// While this event runs the focused item still holds its old text, and e.Label is null
        /// when the edit was cancelled, so newDesc falls back to the old name. Every test row with
        /// that old description is renamed by row index, which matches TestList because
        /// UpdateTestList adds the rows in list order.
        /// </summary>
        private void listViewTasks_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
        {
            string tempDesc = (sender as System.Windows.Forms.ListView).FocusedItem.Text;
            string newDesc = (e.Label != null) ? e.Label : tempDesc;

            foreach (DataGridViewRow row in dataGridViewTest.Rows)
            {
                if (row.Cells[0].Value.Equals(tempDesc))
                {
                    td.Lists.TestList.ElementAt(row.Index).Description = newDesc;
                }
            }
            td.Lists.TaskList.ElementAt(e.Item).Description = newDesc;

            UpdateTaskList();
            UpdateTestList();
        }

        /// <summary>
        /// The Right arrow key acts as a shortcut for adding the selected task to the test
        /// sequence.
        /// </summary>
        private void listViewTasks_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode.Equals(Keys.Right))
            {
                addTest_Click(sender, e);
            }
        }

        /// <summary>
        /// Appends a new TaskfMRI built from the selected palette task, so the test entry is a
        /// separate object from the palette entry, then moves the current cell to the new last row.
        /// With nothing selected it returns without changes.
        /// </summary>
        private void addTest_Click(object sender, EventArgs e)
        {
            if (listViewTasks.SelectedItems.Count > 0)
            {
                td.Lists.TestList.Add(new TaskfMRI((TaskfMRI)listViewTasks.SelectedItems[0].Tag));
                UpdateTestList();
            }
            else
            {
                return;
            }
            dataGridViewTest.CurrentCell = dataGridViewTest[0, dataGridViewTest.Rows.Count - 1];
        }

        /// <summary>
        /// All selected rows are removed, highest index first, so earlier removals don't shift the
        /// indices still waiting. With rows 1 and 3 selected, 3 goes before 1. The current row then
        /// returns to its old index, or to the last row if that index is now past the end.
        /// </summary>
        private void buttonRemoveTest_Click(object sender, EventArgs e)
        {
            if (dataGridViewTest.CurrentRow != null && dataGridViewTest.CurrentRow.Index < td.Lists.TestList.Count)
            {
                int index = dataGridViewTest.CurrentRow.Index;
                List<int> selected = new List<int>();
                foreach (DataGridViewRow dgvr in dataGridViewTest.SelectedRows)
                {
                    selected.Add(dgvr.Index);
                }
                foreach (int i in selected.OrderByDescending(x => x))
                {
                    td.Lists.TestList.RemoveAt(i);
                }
                UpdateTestList();
                if (dataGridViewTest.Rows.Count > 0)
                {
                    dataGridViewTest.CurrentCell = dataGridViewTest.Rows[(index < dataGridViewTest.Rows.Count) ? (index) : (dataGridViewTest.RowCount - 1)].Cells[0];
                }
            }
        }

        /// <summary>
        /// Nothing moves if no row is selected or row 0 is among them, so the block keeps its
        /// shape. Rows are processed in ascending order: a copy goes in at i-1, then the original,
        /// now at i+1, is removed. For A,B,C with B selected: B,A,B,C, then B,A,C. Afterwards the
        /// current cell and each selected row move up one.
        /// </summary>
        private void buttonGridUp_Click(object sender, EventArgs e)
        {
            List<int> selected = new List<int>();
            foreach (DataGridViewRow dgvr in dataGridViewTest.SelectedRows)
            {
                selected.Add(dgvr.Index);
            }

            if (selected.Contains(0) || selected.Count == 0)
            { return; }
            selected = selected.OrderBy(x => x).ToList();
            foreach (int i in selected)
            {
                if (i > 0)
                {
                    td.Lists.TestList.Insert(i - 1, new TaskfMRI((TaskfMRI)dataGridViewTest.Rows[i].Tag));
                    td.Lists.TestList.RemoveAt(i + 1);
                }
            }
            UpdateTestList();
            dataGridViewTest.ClearSelection();
            dataGridViewTest.CurrentCell = dataGridViewTest.Rows[dataGridViewTest.CurrentCell.RowIndex - 1].Cells[0];
            foreach (int i in selected)
            {
                dataGridViewTest.Rows[(i > 0) ? (i - 1) : (i)].Selected = true;
            }
        }

        /// <summary>
        /// The mirror of moving up: nothing moves if the last row is selected. Rows are processed
        /// in descending order, inserting a copy at i+2 and removing the original at i. For A,B,C
        /// with B selected: A,B,C,B, then A,C,B. The current cell and the selection then move down
        /// one.
        /// </summary>
        private void buttonGridDown_Click(object sender, EventArgs e)
        {
            List<int> selected = new List<int>();
            foreach (DataGridViewRow dgvr in dataGridViewTest.SelectedRows)
            {
                selected.Add(dgvr.Index);
            }
            if (selected.Contains(dataGridViewTest.RowCount - 1) || selected.Count == 0)
            { return; }
            selected = selected.OrderByDescending(x => x).ToList();
            foreach (int i in selected)
            {
                if (i < dataGridViewTest.RowCount - 1)
                {
                    td.Lists.TestList.Insert(i + 2, new TaskfMRI((TaskfMRI)dataGridViewTest.Rows[i].Tag));
                    td.Lists.TestList.RemoveAt(i);
                }

            }
            UpdateTestList();
            dataGridViewTest.ClearSelection();
            dataGridViewTest.CurrentCell = dataGridViewTest.Rows[dataGridViewTest.CurrentCell.RowIndex + 1].Cells[0];
            foreach (int i in selected)
            {
                dataGridViewTest.Rows[((i + 1) < dataGridViewTest.RowCount) ? (i + 1) : (i)].Selected = true;
            }
        }

        private void buttonDuplicate_Click(object sender, EventArgs e)
        {
            this.DuplicateGridCells();
        }

        /// <summary>
        /// Copies of all selected rows, in their original order, are inserted right after the last
        /// selected row. Tags are read from the grid before the rebuild, so the indices still point
        /// at the original rows. With rows 1 and 3 of 5 selected, copies go to 4 and 5; ind is 4,
        /// row 4 becomes current, and rows 4 and 5 are selected.
        /// </summary>
        private void DuplicateGridCells()
        {
            List<int> selected = new List<int>();
            foreach (DataGridViewRow dgvr in dataGridViewTest.SelectedRows)
            {
                selected.Add(dgvr.Index);
            }
            if (selected.Count == 0)
            { return; }
            selected = selected.OrderBy(x => x).ToList();
            int i = 0;
            for (; i < selected.Count; i++)
            {
                td.Lists.TestList.Insert(selected[selected.Count - 1] + i + 1, new TaskfMRI((TaskfMRI)dataGridViewTest.Rows[selected[i]].Tag));
            }
            UpdateTestList();

            dataGridViewTest.ClearSelection();
            int ind = selected.Last() + 1;
            dataGridViewTest.CurrentCell = dataGridViewTest.Rows[ind].Cells[0];
            i = selected.Count;
            while (i > 0)
            {
                i--;
                dataGridViewTest.Rows[ind + i].Selected = true;
            }
        }

        /// <summary>
        /// Only the duration column can be edited, because the designer code makes the description
        /// column read-only, and CellValidating has already rejected text that is not an integer.
        /// </summary>
        private void dataGridViewTest_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            td.Lists.TestList[e.RowIndex].Duration = int.Parse((sender as DataGridView).Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString());
            UpdateTotal();
        }

        /// <summary>
        /// For the duration column, text that is not an integer cancels validation, which keeps the
        /// editor open. The total label shows a red prompt until a valid number is entered, and
        /// UpdateTotal then restores the label.
        /// </summary>
        private void dataGridViewTest_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex == 1)
            {
                int trash;
                if (!int.TryParse(e.FormattedValue.ToString(), out trash))
                {
                    e.Cancel = true;
                    labelTestTotal.ForeColor = Color.Red;
                    labelTestTotal.Text = "Enter Number";
                }
                else
                {
                    this.UpdateTotal();
                }
            }
        }

        /// <summary>
        /// The test name is shown as a link; clicking it opens a text box filled with the current
        /// name for editing.
        /// </summary>
        private void linkLabelTestName_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.textBoxTestName.Text = this.linkLabelTestName.Text;
            this.textBoxTestName.Visible = true;
            this.textBoxTestName.Focus();
        }

        /// <summary>
        /// Only Enter commits the edited name back to the link label and hides the box; other keys
        /// pass through to the text box.
        /// </summary>
        private void textBoxTestName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Return)
            {
                return;
            }
            this.linkLabelTestName.Text = this.textBoxTestName.Text;
            this.linkLabelTestName.LinkVisited = false;
            this.textBoxTestName.Visible = false;
            this.linkLabelTestName.Focus();
        }

        /// <summary>
        /// Accepts whatever effect the drag source allows, which is Move for drags started in
        /// listViewTasks.
        /// </summary>
        private void listViewTasks_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = e.AllowedEffect;
        }

        /// <summary>
        /// Drag coordinates are screen-based, so they are converted to client coordinates before
        /// hit-testing. The item under the pointer is selected to show the drop target.
        /// </summary>
        private void listViewTasks_DragOver(object sender, DragEventArgs e)
        {
            Point clientPoint = listViewTasks.PointToClient(new Point(e.X, e.Y));
            for (int i = 0; i < listViewTasks.Items.Count; i++)
            {
                if (listViewTasks.GetItemRect(i).Contains(clientPoint))
                {
                    listViewTasks.SelectedIndices.Clear();
                    listViewTasks.SelectedIndices.Add(i);
                    return;
                }
            }
        }

        /// <summary>
        /// index defaults to Items.Count, meaning a drop below the last item. After the dragged
        /// item is removed the count falls by one, so that default is clamped. With 4 items and a
        /// drop on empty space, index 4 becomes 3, and the item is appended at the end. Only items
        /// dragged from this same list are handled.
        /// </summary>
        private void listViewTasks_DragDrop(object sender, DragEventArgs e)
        {
            Point clientPoint = listViewTasks.PointToClient(new Point(e.X, e.Y));
            int index = listViewTasks.Items.Count;
            for (int i = 0; i < listViewTasks.Items.Count; i++)
            {
                if (listViewTasks.GetItemRect(i).Contains(clientPoint))
                {
                    index = i;
                    break;
                }
            }
            if (index > listViewTasks.Items.Count) index--;

            ListViewItem draggedItem = (ListViewItem)e.Data.GetData(typeof(ListViewItem));

            if (draggedItem.ListView == listViewTasks)
            {
                listViewTasks.Items.Remove(draggedItem);
                if (index > listViewTasks.Items.Count) index--;

                listViewTasks.Items.Insert(index, draggedItem);

                listViewTasks.SelectedIndices.Clear();
                listViewTasks.SelectedIndices.Add(index);
            }
        }

        /// <summary>
        /// Starts a move drag carrying the first selected ListViewItem; both drop targets read that
        /// type back from the data.
        /// </summary>
        private void listViewTasks_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (listViewTasks.SelectedItems.Count > 0)
            {
                DoDragDrop(listViewTasks.SelectedItems[0], DragDropEffects.Move);
            }
        }

        private void dataGridViewTest_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = e.AllowedEffect;

        }

        /// <summary>
        /// Clears the selection and selects the row under the pointer as a preview of the insert
        /// position.
        /// </summary>
        private void dataGridViewTest_DragOver(object sender, DragEventArgs e)
        {
            Point clientPoint = dataGridViewTest.PointToClient(new Point(e.X, e.Y));
            for (int i = 0; i < dataGridViewTest.Rows.Count; i++)
            {
                dataGridViewTest.ClearSelection();
                if (dataGridViewTest.GetRowDisplayRectangle(i, false).Contains(clientPoint))
                {
                    dataGridViewTest.Rows[i].Selected = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Inserts a new TaskfMRI built from the dragged palette task at the row under the pointer,
        /// pushing that row down. A drop below all rows leaves index at RowCount, which appends.
        /// The inserted row then becomes current.
        /// </summary>
        private void dataGridViewTest_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            Point clientPoint = dataGridViewTest.PointToClient(new Point(e.X, e.Y));
            int index = dataGridViewTest.RowCount;
            for (int i = 0; i < dataGridViewTest.Rows.Count; i++)
            {
                if (dataGridViewTest.GetRowDisplayRectangle(i, false).Contains(clientPoint))
                {
                    index = i;
                }
            }

            ListViewItem draggedItem = (ListViewItem)e.Data.GetData(typeof(ListViewItem));
            if (draggedItem.ListView == listViewTasks)
            {
                TaskfMRI temp = (TaskfMRI)draggedItem.Tag;
                td.Lists.TestList.Insert(index, new TaskfMRI(temp));
                this.UpdateTestList();
                dataGridViewTest.CurrentCell = dataGridViewTest.Rows[index].Cells[0];
            }
        }

        /// <summary>
        /// Proceeds only when the test total exactly equals the series total. It saves the XML,
        /// gives FmriHelper a new TimingDescription built from td.Lists, updates the design matrix
        /// and closes. Otherwise a message is shown and the dialog stays open.
        /// </summary>
        private void buttonSaveTest_Click(object sender, EventArgs e)
        {
            if (this.UpdateTotal())
            {
                this.SaveSettings();
                FmriHelper.DefaultInstance.TimingDescription = new TimingDescription(td.Lists);
                FmriHelper.DefaultInstance.UpdateDesignMatrixDataFromTimingDescription();
                this.Close();
                return;
            }
            System.Windows.Forms.MessageBox.Show(Meltavex.PACS.Graphics.Drawing.Strings.TimingTotalMustEqualSeriesTotal);
        }

        /// <summary>
        /// Serializes td.Lists as XML to a fixed file name under DefaultPath; StreamWriter creates
        /// the file or overwrites an existing one.
        /// </summary>
        public void SaveSettings()
        {
            string path = Path.Combine(TimingDescDialog.DefaultPath, TimingDescription.DefaultName);
            TaskLists t = td.Lists;
            using (StreamWriter sw = new StreamWriter(path))
            {
                XmlSerializer x = new XmlSerializer(t.GetType());
                x.Serialize(sw, t);
            }
        }

        /// <summary>
        /// OpenFileDialog returns a full path, and Path.Combine returns a rooted second argument
        /// unchanged, so the chosen file itself is read. If reading fails a message is shown and
        /// td.Lists keeps its previous content, and the controls are rebuilt in both cases. The
        /// extension is stripped twice, so "run.timing.xml" becomes "run".
        /// </summary>
        private void buttonLoadTest_Click(object sender, EventArgs e)
        {
            TaskLists t = td.Lists;
            string path = Path.Combine(TimingDescDialog.DefaultPath, TimingDescription.DefaultName);
            OpenFileDialog opendia = new OpenFileDialog();
            opendia.Filter = "XML Files (.xml)|*.xml|All Files (*.*)|*.*";
            opendia.FilterIndex = 1;
            if (opendia.ShowDialog() == DialogResult.OK)
            {
                path = Path.Combine(TimingDescDialog.DefaultPath, opendia.FileName);
                try
                {
                    t = (TaskLists)FromResource(t.GetType(), path);
                    td.Lists = t;
                    this.linkLabelTestName.Text = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(opendia.FileName));
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show(Meltavex.PACS.Graphics.Drawing.Strings.IncompatibleXMLFile);
                }
                td.CalculateByteArray();
                this.UpdateTaskList();
                this.UpdateTestList();
            }
        }

        /// <summary>
        /// A missing file is not an error: the method returns a new default-constructed instance of
        /// type. An existing file is deserialized with DTD processing prohibited and no
        /// XmlResolver, so DTDs are rejected and external references are not resolved.
        /// Deserialization errors propagate to the caller; buttonLoadTest catches them.
        /// </summary>
        public static object FromResource(Type type, string name)
        {
            string path = Path.Combine(TimingDescDialog.DefaultPath, name);
            object obj;
            if (File.Exists(path))
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    XmlSerializer x = new XmlSerializer(type);
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    using (XmlReader xr = XmlReader.Create(sr, settings))
                    {
                        obj = x.Deserialize(xr);
                    }
                }
            }
            else
            {
                return Activator.CreateInstance(type);
            }
            return obj;
        }


        /// <summary>
        /// In the seconds view both sides are scaled by secondsPerScan before they are compared and
        /// shown. For 118 of 120 scans the label reads "236 / 240" in black and the method returns
        /// false. The label turns red only when the total exceeds the series, and the method
        /// returns true only on exact equality.
        /// </summary>
        private bool UpdateTotal()
        {
            int total = td.UpdateTotal();
            int seriesTotal = FmriHelper.DefaultInstance.FmriPars.TotalTimeSeries;
            if (!scans)
            {
                total = total * secondsPerScan;
                seriesTotal = seriesTotal * secondsPerScan;
            }

            if (total > seriesTotal)
            {
                this.labelTestTotal.ForeColor = Color.Red;
            }
            else
            {
                this.labelTestTotal.ForeColor = Color.Black;
            }
            this.labelTestTotal.Text = total.ToString() + " / " + seriesTotal.ToString();
            return (total == seriesTotal);
        }

        /// <summary>
        /// Remembers the selected index before clearing, rebuilds one item per task with durations
        /// scaled for the seconds view, then reselects that index, clamped to the last item. The
        /// Tag keeps the TaskfMRI object that addTest and the drag handlers read.
        /// </summary>
        private void UpdateTaskList()
        {
            int mult = 1;
            int index = 0;
            if (this.listViewTasks.SelectedIndices.Count != 0)
            {
                index = this.listViewTasks.SelectedIndices[0];
            }
            if (!scans)
            {
                mult = secondsPerScan;
            }
            this.listViewTasks.Items.Clear();
            foreach (TaskfMRI task in td.Lists.TaskList)
            {
                ListViewItem lvi = new ListViewItem(task.Description);
                lvi.Tag = task;
                lvi.SubItems.Add((task.Duration * mult).ToString());
                this.listViewTasks.Items.Add(lvi);
            }
            if (listViewTasks.Items.Count > 0)
            {
                this.listViewTasks.Items[(index < this.listViewTasks.Items.Count) ? (index) : (this.listViewTasks.Items.Count - 1)].Selected = true;
            }
        }

        /// <summary>
        /// The current row index is captured before Rows.Clear resets it, then restored, clamped to
        /// the new row count. Each row's Tag holds its TestList entry, which the move and duplicate
        /// handlers read. The total is recomputed on every rebuild.
        /// </summary>
        private void UpdateTestList()
        {
            int mult = 1;
            int index = 0;
            if (dataGridViewTest.CurrentRow != null)
            {
                index = dataGridViewTest.CurrentRow.Index;
            }

            if (!scans)
            {
                mult = secondsPerScan;
            }
            this.dataGridViewTest.Rows.Clear();
            foreach (TaskfMRI task in td.Lists.TestList)
            {
                dataGridViewTest.Rows.Add(new object[] { task.Description, task.Duration * mult });
                dataGridViewTest.Rows[dataGridViewTest.RowCount - 1].Tag = task;
            }
            UpdateTotal();
            if (dataGridViewTest.RowCount > 0)
            {
                dataGridViewTest.CurrentCell = dataGridViewTest.Rows[(index < dataGridViewTest.RowCount) ? (index) : (dataGridViewTest.RowCount - 1)].Cells[0];
            }
        }

		/// <summary>
		/// Releases the components container before the base form disposes the controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Builds the controls, applies their localized resources and wires every handler in this
		/// class, including Load to Form1_Load. The grid allows no user-added or user-deleted rows
		/// and selects full rows, and its description column is read-only.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimingDescDialog));
            this.listViewTasks = new System.Windows.Forms.ListView();
            this.Description = new System.Windows.Forms.ColumnHeader();
            this.Duration = new System.Windows.Forms.ColumnHeader();
            this.buttonAddTask = new System.Windows.Forms.Button();
            this.labelTasks = new System.Windows.Forms.Label();
            this.dataGridViewTest = new System.Windows.Forms.DataGridView();
            this.DescriptionTest = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DurationTest = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonAddTest = new System.Windows.Forms.Button();
            this.labelTests = new System.Windows.Forms.Label();
            this.buttonGridUp = new System.Windows.Forms.Button();
            this.buttonGridDown = new System.Windows.Forms.Button();
            this.labelTestTotal = new System.Windows.Forms.Label();
            this.buttonRemoveTest = new System.Windows.Forms.Button();
            this.buttonSaveTest = new System.Windows.Forms.Button();
            this.buttonRemoveTask = new System.Windows.Forms.Button();
            this.labelTotal = new System.Windows.Forms.Label();
            this.buttonLoadTest = new System.Windows.Forms.Button();
            this.radioButtonSeconds = new System.Windows.Forms.RadioButton();
            this.radioButtonScans = new System.Windows.Forms.RadioButton();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.textBoxDuration = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.linkLabelTestName = new System.Windows.Forms.LinkLabel();
            this.textBoxTestName = new System.Windows.Forms.TextBox();
            this.buttonByteArray = new System.Windows.Forms.Button();
            this.buttonDuplicate = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTest)).BeginInit();
            this.SuspendLayout();
            // 
            // listViewTasks
            // 
            this.listViewTasks.AllowDrop = true;
            this.listViewTasks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Description,
            this.Duration});
            this.listViewTasks.FullRowSelect = true;
            this.listViewTasks.LabelEdit = true;
            resources.ApplyResources(this.listViewTasks, "listViewTasks");
            this.listViewTasks.Name = "listViewTasks";
            this.listViewTasks.UseCompatibleStateImageBehavior = false;
            this.listViewTasks.View = System.Windows.Forms.View.Details;
            this.listViewTasks.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewTasks_AfterLabelEdit);
            this.listViewTasks.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listViewTasks_ItemDrag);
            this.listViewTasks.DragDrop += new System.Windows.Forms.DragEventHandler(this.listViewTasks_DragDrop);
            this.listViewTasks.DragEnter += new System.Windows.Forms.DragEventHandler(this.listViewTasks_DragEnter);
            this.listViewTasks.DragOver += new System.Windows.Forms.DragEventHandler(this.listViewTasks_DragOver);
            this.listViewTasks.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewTasks_KeyDown);
            // 
            // Description
            // 
            resources.ApplyResources(this.Description, "Description");
            // 
            // Duration
            // 
            resources.ApplyResources(this.Duration, "Duration");
            // 
            // buttonAddTask
            // 
            resources.ApplyResources(this.buttonAddTask, "buttonAddTask");
            this.buttonAddTask.Name = "buttonAddTask";
            this.buttonAddTask.UseVisualStyleBackColor = true;
            this.buttonAddTask.Click += new System.EventHandler(this.buttonAddTask_Click);
            // 
            // labelTasks
            // 
            resources.ApplyResources(this.labelTasks, "labelTasks");
            this.labelTasks.Name = "labelTasks";
            // 
            // dataGridViewTest
            // 
            this.dataGridViewTest.AllowDrop = true;
            this.dataGridViewTest.AllowUserToAddRows = false;
            this.dataGridViewTest.AllowUserToDeleteRows = false;
            this.dataGridViewTest.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewTest.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DescriptionTest,
            this.DurationTest});
            resources.ApplyResources(this.dataGridViewTest, "dataGridViewTest");
            this.dataGridViewTest.Name = "dataGridViewTest";
            this.dataGridViewTest.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewTest.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTest_CellEndEdit);
            this.dataGridViewTest.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridViewTest_CellValidating);
            this.dataGridViewTest.DragDrop += new System.Windows.Forms.DragEventHandler(this.dataGridViewTest_DragDrop);
            this.dataGridViewTest.DragEnter += new System.Windows.Forms.DragEventHandler(this.dataGridViewTest_DragEnter);
            this.dataGridViewTest.DragOver += new System.Windows.Forms.DragEventHandler(this.dataGridViewTest_DragOver);
            // 
            // DescriptionTest
            // 
            resources.ApplyResources(this.DescriptionTest, "DescriptionTest");
            this.DescriptionTest.Name = "DescriptionTest";
            this.DescriptionTest.ReadOnly = true;
            this.DescriptionTest.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // DurationTest
            // 
            this.DurationTest.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            resources.ApplyResources(this.DurationTest, "DurationTest");
            this.DurationTest.Name = "DurationTest";
            this.DurationTest.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // buttonAddTest
            // 
            resources.ApplyResources(this.buttonAddTest, "buttonAddTest");
            this.buttonAddTest.Name = "buttonAddTest";
            this.buttonAddTest.UseVisualStyleBackColor = true;
            this.buttonAddTest.Click += new System.EventHandler(this.addTest_Click);
            // 
            // labelTests
            // 
            resources.ApplyResources(this.labelTests, "labelTests");
            this.labelTests.Name = "labelTests";
            // 
            // buttonGridUp
            // 
            resources.ApplyResources(this.buttonGridUp, "buttonGridUp");
            this.buttonGridUp.Name = "buttonGridUp";
            this.buttonGridUp.UseVisualStyleBackColor = true;
            this.buttonGridUp.Click += new System.EventHandler(this.buttonGridUp_Click);
            // 
            // buttonGridDown
            // 
            resources.ApplyResources(this.buttonGridDown, "buttonGridDown");
            this.buttonGridDown.Name = "buttonGridDown";
            this.buttonGridDown.UseVisualStyleBackColor = true;
            this.buttonGridDown.Click += new System.EventHandler(this.buttonGridDown_Click);
            // 
            // labelTestTotal
            // 
            resources.ApplyResources(this.labelTestTotal, "labelTestTotal");
            this.labelTestTotal.Name = "labelTestTotal";
            // 
            // buttonRemoveTest
            // 
            resources.ApplyResources(this.buttonRemoveTest, "buttonRemoveTest");
            this.buttonRemoveTest.Name = "buttonRemoveTest";
            this.buttonRemoveTest.UseVisualStyleBackColor = true;
            this.buttonRemoveTest.Click += new System.EventHandler(this.buttonRemoveTest_Click);
            // 
            // buttonSaveTest
            // 
            resources.ApplyResources(this.buttonSaveTest, "buttonSaveTest");
            this.buttonSaveTest.Name = "buttonSaveTest";
            this.buttonSaveTest.UseVisualStyleBackColor = true;
            this.buttonSaveTest.Click += new System.EventHandler(this.buttonSaveTest_Click);
            // 
            // buttonRemoveTask
            // 
            resources.ApplyResources(this.buttonRemoveTask, "buttonRemoveTask");
            this.buttonRemoveTask.Name = "buttonRemoveTask";
            this.buttonRemoveTask.UseVisualStyleBackColor = true;
            this.buttonRemoveTask.Click += new System.EventHandler(this.buttonRemoveTask_Click);
            // 
            // labelTotal
            // 
            resources.ApplyResources(this.labelTotal, "labelTotal");
            this.labelTotal.Name = "labelTotal";
            // 
            // buttonLoadTest
            // 
            resources.ApplyResources(this.buttonLoadTest, "buttonLoadTest");
            this.buttonLoadTest.Name = "buttonLoadTest";
            this.buttonLoadTest.UseVisualStyleBackColor = true;
            this.buttonLoadTest.Click += new System.EventHandler(this.buttonLoadTest_Click);
            // 
            // radioButtonSeconds
            // 
            resources.ApplyResources(this.radioButtonSeconds, "radioButtonSeconds");
            this.radioButtonSeconds.Name = "radioButtonSeconds";
            this.radioButtonSeconds.UseVisualStyleBackColor = true;
            this.radioButtonSeconds.CheckedChanged += new System.EventHandler(this.radioButtonSeconds_CheckedChanged);
            // 
            // radioButtonScans
            // 
            resources.ApplyResources(this.radioButtonScans, "radioButtonScans");
            this.radioButtonScans.Checked = true;
            this.radioButtonScans.Name = "radioButtonScans";
            this.radioButtonScans.TabStop = true;
            this.radioButtonScans.UseVisualStyleBackColor = true;
            this.radioButtonScans.CheckedChanged += new System.EventHandler(this.radioButtonScans_CheckedChanged);
            // 
            // textBoxDescription
            // 
            resources.ApplyResources(this.textBoxDescription, "textBoxDescription");
            this.textBoxDescription.Name = "textBoxDescription";
            // 
            // textBoxDuration
            // 
            resources.ApplyResources(this.textBoxDuration, "textBoxDuration");
            this.textBoxDuration.Name = "textBoxDuration";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // linkLabelTestName
            // 
            resources.ApplyResources(this.linkLabelTestName, "linkLabelTestName");
            this.linkLabelTestName.Name = "linkLabelTestName";
            this.linkLabelTestName.TabStop = true;
            this.linkLabelTestName.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelTestName_LinkClicked);
            // 
            // textBoxTestName
            // 
            resources.ApplyResources(this.textBoxTestName, "textBoxTestName");
            this.textBoxTestName.Name = "textBoxTestName";
            this.textBoxTestName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxTestName_KeyDown);
            // 
            // buttonByteArray
            // 
            resources.ApplyResources(this.buttonByteArray, "buttonByteArray");
            this.buttonByteArray.Name = "buttonByteArray";
            this.buttonByteArray.UseVisualStyleBackColor = true;
            this.buttonByteArray.Click += new System.EventHandler(this.buttonByteArray_Click);
            // 
            // buttonDuplicate
            // 
            resources.ApplyResources(this.buttonDuplicate, "buttonDuplicate");
            this.buttonDuplicate.Name = "buttonDuplicate";
            this.buttonDuplicate.UseVisualStyleBackColor = true;
            this.buttonDuplicate.Click += new System.EventHandler(this.buttonDuplicate_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // TimingDescDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonLoadTest);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonDuplicate);
            this.Controls.Add(this.buttonByteArray);
            this.Controls.Add(this.textBoxTestName);
            this.Controls.Add(this.linkLabelTestName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxDuration);
            this.Controls.Add(this.textBoxDescription);
            this.Controls.Add(this.radioButtonScans);
            this.Controls.Add(this.radioButtonSeconds);
            this.Controls.Add(this.labelTotal);
            this.Controls.Add(this.buttonSaveTest);
            this.Controls.Add(this.buttonRemoveTest);
            this.Controls.Add(this.labelTestTotal);
            this.Controls.Add(this.buttonGridDown);
            this.Controls.Add(this.buttonGridUp);
            this.Controls.Add(this.labelTests);
            this.Controls.Add(this.buttonAddTest);
            this.Controls.Add(this.dataGridViewTest);
            this.Controls.Add(this.labelTasks);
            this.Controls.Add(this.buttonRemoveTask);
            this.Controls.Add(this.buttonAddTask);
            this.Controls.Add(this.listViewTasks);
            this.Name = "TimingDescDialog";
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTest)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion


	}
}
