/*
 * Shows one data source as a row in a WinForms list view, with its name as the row text and its
 * address, port, AE title, type, status and streaming choice as sub-items. Assigning the
 * DataSource property rebuilds the row, and equality follows the wrapped source object.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.PACS.Data;

namespace Meltavex.Applications.PacsViewer
{
    internal class DataSourceItem : ListViewItem
    {
        private DataSource _source;

        /// <summary>
        /// Assigns through the property, not the field, so Refresh fills the row straight away; a
        /// null source throws there.
        /// </summary>
        public DataSourceItem(DataSource source)
        {
            DataSource = source;
        }

        public DataSource DataSource
        {
            get { return _source; }
            set
            {
                _source = value;
                Refresh();
            }
        }

        public void Refresh()
        {
            // Clears the old columns first so that repeated refreshes rebuild the row rather than
            // append to it.
            SubItems.Clear();
            Text = _source.SourceName;
            // Both casts need the source to be a DatasetArchive, or an InvalidCastException is
            // thrown.
            SubItems.AddRange(new[]
                                  {
                                      new ListViewItem.ListViewSubItem(this, ((DatasetArchive) _source).IPAddress),
                                      new ListViewItem.ListViewSubItem(this,
                                                                       Convert.ToString((int) ((DatasetArchive) _source).Port, 10)),
                                      new ListViewItem.ListViewSubItem(this, _source.AETitle),
                                      new ListViewItem.ListViewSubItem(this, _source.Type.ToString()),
                                      new ListViewItem.ListViewSubItem(this,
                                                                       _source.Status == DataSourceStatus.OK
                                                                           ? string.Format(
                                                                               Strings.R_OptionsPageDataSources0004,
                                                                               _source.ConnectionSpeed/1024)
                                                                           : _source.Status.ToString()),
                                      new ListViewItem.ListViewSubItem(this,
                                                                       _source.StreamImages
                                                                           ? Strings.R_OptionsPageDataSources0011
                                                                           : Strings.R_OptionsPageDataSources0012)
                                  });

            if (_source.Status == DataSourceStatus.Unavailable)
            {
                ForeColor = Color.Red;
            }
        }

        /// <summary>
        /// Two items are equal when they hold the very same source object.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as DataSourceItem;
            if (item != null)
                return (object) item.DataSource == (object) DataSource;
            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes the source, as Equals compares sources, so equal items give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return _source.GetHashCode();
        }
    }
}
