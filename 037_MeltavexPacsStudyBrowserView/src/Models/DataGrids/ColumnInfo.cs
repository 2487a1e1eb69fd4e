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
        // Held as its number: a field of the WPF type would keep the class (and the viewer's
        // preferences that hold it) from loading where WPF is not installed (Mono). For the same
        // reason the preferences file keeps it through SavedVisibility (same names and values).
        [System.Xml.Serialization.XmlIgnore]
        public Visibility Visibility { get { return (Visibility)_visibility; } set { _visibility = (int)value; } }
        private int _visibility;
        [System.Xml.Serialization.XmlElement("Visibility")]
        public Visibilities SavedVisibility { get { return (Visibilities)_visibility; } set { _visibility = (int)value; } }
        public enum Visibilities { Visible, Hidden, Collapsed }

        // Visible or hidden without the WPF type, for the viewer's code that runs where WPF is not
        // installed (Mono).
        [System.Xml.Serialization.XmlIgnore]
        public bool Visible { get { return _visibility == (int)Visibility.Visible; } set { _visibility = (int)(value ? Visibility.Visible : Visibility.Hidden); } }
    }
}
