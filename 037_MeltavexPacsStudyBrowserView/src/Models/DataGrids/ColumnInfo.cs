using System;
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Messages;

namespace Meltavex.Pacs.StudyBrowserView.Models.DataGrids
{
    /// <summary>
    /// Layout of one grid column. Every field is a primitive or an enum, so it serializes without
    /// further requirements.
    /// </summary>
    [Serializable]
    public class ColumnInfo
    {
        public int DisplayIndex { get; set; }
        public int Width { get; set; }
        public Visibility Visibility { get; set; }
    }
}
