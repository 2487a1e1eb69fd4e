using System;
using System.Drawing;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;

namespace Meltavex.Pacs.StudyBrowserView.Models.Studies
{
    /// <summary>
    /// What the study picker window keeps between uses: its size and place, its columns and its
    /// two sort orders. Fields, so the window can set Size and Location parts in place.
    /// </summary>
    [Serializable]
    public class StudyPickerPreferences
    {
        public Size Size = new Size(800, 400);
        public Point Location = new Point(100, 100);
        public ColumnInfo[] GridLayout;
        public SortingData FirstPriority;
        public SortingData SecondPriority;
    }
}
