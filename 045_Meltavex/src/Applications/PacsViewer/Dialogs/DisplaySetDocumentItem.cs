/*
 * Wraps a display set view model as a ListView row and supplies a comparer for sorting those rows.
 * The FieldName values double as subitem indexes: the constructor inserts one subitem per value,
 * and the comparer casts the column index back to FieldName to pick how to compare. Series number
 * and image count get their own comparisons, and the rest fall to the base comparer. Equality and
 * hashing go by the instance UID, so two rows built for the same display set count as equal.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.Documents;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer.Dialogs
{
    /// <summary>
    /// This class extends a ListViewItem to add a DisplaySetDocument
    /// </summary>
    public class DisplaySetDocumentItem : ListViewItem
    {
        /// <summary>
        /// Comparer for the sorting of DisplaySetDocumentItems in a ListView.
        /// </summary>
        public class Comparer : ListViewItemComparer
        {
            /// <summary>
            /// The column is stored as its integer value, the same index used to place its subitem.
            /// </summary>
            public Comparer(FieldName column, bool ascending)
                : base((int)column, ascending)
            {
            }

            /// <summary>
            /// Both rows are cast with as and then used without a null check, so this comparer
            /// expects only DisplaySetDocumentItem rows in the list.
            /// </summary>
            protected override int CompareColumn(ListViewItem item1, ListViewItem item2, int column, bool ascending)
            {
                DisplaySetDocumentItem prItem1 = item1 as DisplaySetDocumentItem;
                DisplaySetDocumentItem prItem2 = item2 as DisplaySetDocumentItem;

                switch ((DisplaySetDocumentItem.FieldName)column)
                {
                    case DisplaySetDocumentItem.FieldName.SeriesID:
                        // The key joins the parent's text and the series number. For example,
                        // parent text "Study A" with series 3 gives "Study A 3". Because keys
                        // compare as strings, "Study A 10" sorts before "Study A 2".
                        String series1 = String.Format("{0} {1}", prItem1.Data.Parent.ToString(), prItem1.Data.DocumentData.SeriesNumber);
                        String series2 = String.Format("{0} {1}", prItem2.Data.Parent.ToString(), prItem2.Data.DocumentData.SeriesNumber);

                        if (series1.Length == 0)
                        {
                            return -1;
                        }
                        else if (series2.Length == 0)
                        {
                            return 1;
                        }
                        else
                        {
                            // Multiplying by -1 turns the string comparison around for descending
                            // order.
                            return ((ascending) ? 1 : -1) * series1.CompareTo(series2);
                        }
                    case FieldName.NumImages:
                        // Counts compare as numbers rather than as displayed text, so 9 sorts
                        // before 10.
                        return ((ascending) ? 1 : -1) * prItem1.Data.NumExpectedImages.CompareTo(prItem2.Data.NumExpectedImages);
                    default:
                        // Description, Modality, ModifiedDate and SeriesUID are left to the base
                        // comparer.
                        return base.CompareColumn(item1, item2, column, ascending);
                }
            }
        }

        /// <summary>
        /// An enumeration of the various columns, in order, in the DisplaySetDocumentItem.
        /// </summary>
        public enum FieldName
        {
            Description = 0,
            Modality = 1,
            ModifiedDate = 2,
            SeriesUID = 3,
            SeriesID = 4,
            NumImages = 5
        }

        /// <summary>
        /// Create a DisplaySetDocumentItem with the DisplaySetDocument specified.
        /// </summary>
        /// <param name="displaySetDocument">The DisplaySetDocument which will be shown.</param>
        public DisplaySetDocumentItem(DisplaySetDocumentViewModel displaySetDocument)
        {
            _displaySetDocument = displaySetDocument;
            
            // build subitems
            SubItems.Clear();
            // After Clear, each Insert uses the next index in ascending order, so every subitem
            // lands at the position of its FieldName value. Subitem 0 is the item's own text, so
            // the description becomes the row's main text.
            SubItems.Insert((int)FieldName.Description, new ListViewSubItem(this, _displaySetDocument.DocumentData.SeriesDescription));
            SubItems.Insert((int)FieldName.Modality, new ListViewSubItem(this, _displaySetDocument.DocumentData.Modality));
            SubItems.Insert((int)FieldName.ModifiedDate, new ListViewSubItem(this, _displaySetDocument.DocumentData.ModifiedDate.ToString()));
            SubItems.Insert((int)FieldName.SeriesUID, new ListViewSubItem(this, _displaySetDocument.InstanceUID));
            SubItems.Insert((int)FieldName.SeriesID, new ListViewSubItem(this, _displaySetDocument.DocumentData.SeriesNumber.ToString()));
            SubItems.Insert((int)FieldName.NumImages, new ListViewSubItem(this, _displaySetDocument.DocumentData.NumberOfFiles.ToString()));
        }

        /// <summary>
        /// The DisplaySetDocument corresponding to this DisplaySetDocumentItem.
        /// </summary>
        public DisplaySetDocumentViewModel Data
        {
            get
            {
                return _displaySetDocument;
            }
        }

        public override bool Equals(object obj)
        {
            DisplaySetDocumentItem item = obj as DisplaySetDocumentItem;
            if (item != null)
            {
                // Object.Equals accepts a null UID on either side, and two null UIDs count as
                // equal.
                return (Object.Equals(item.Data.InstanceUID, this.Data.InstanceUID));
            }
            else
            {
                return base.Equals(obj);
            }
        }

        public override int GetHashCode()
        {
            // The hash comes from the same UID that Equals compares, so equal rows hash alike.
            return this.Data.InstanceUID.GetHashCode();
        }

        /// <summary>
        /// The DisplaySetDocument corresponding to this DisplaySetDocumentItem.
        /// </summary>
        private DisplaySetDocumentViewModel _displaySetDocument;
    }
}
