using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static Meltavex.Libraries.Dicom.DicomData;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.ViewerDicomImaging;

namespace DicomEditor
{
    /// <summary>
    /// List view item containing a DICOM element.
    /// </summary>
    class DicomElementItem : ListViewItem
    {
        /// <summary>The element in question.</summary>
        private ElementsRow m_element;

        /// <summary>True if the element is conflicting.</summary>
        private bool m_conflicting;

        /// <summary>
        /// Initializes a new <see cref="DicomElementItem"/>.
        /// </summary>
        /// <param name="element">The DICOM element.</param>
        public DicomElementItem(ElementsRow element)
        {
            // Assigned before Refresh because Refresh reads the element; a null element throws
            // there.
            m_element = element;

            Refresh();
        }

        /// <summary>
        /// The element.
        /// </summary>
        public ElementsRow Element
        {
            get { return m_element; }
            // Setting a new element rebuilds the displayed columns at once.
            set { m_element = value; Refresh(); }
        }

        /// <summary>
        /// True if the element is conflicting.
        /// </summary>
        public bool Conflicting
        {
            get { return m_conflicting; }
            // A conflicting item shows the multiple-values placeholder in gray instead of its own
            // value.
            set { m_conflicting = value; Refresh(); }
        }

        /// <summary>
        /// Forces a UI refresh.
        /// </summary>
        public void Refresh()
        {
            // Refresh rebuilds every column, so the old subitems are cleared first; otherwise each
            // property change would append duplicate columns.
            SubItems.Clear();

            Text = m_element.Name;
            // The high 16 bits of the tag are the group and the low 16 bits the element, so
            // 0x00100020 is shown as "0010,0020".
            SubItems.AddRange(new ListViewSubItem[] {
                new ListViewSubItem(this,
                    String.Format(Strings.MainForm0016, (short)(m_element.Tag >> 16), (short)m_element.Tag)),
                new ListViewSubItem(this, m_element.Type),
                new ListViewSubItem(this,
                    m_conflicting ? Strings.R_MainForm0035 : m_element.Value)
            });

            ForeColor = m_conflicting ? System.Drawing.SystemColors.GrayText :
                System.Drawing.SystemColors.ControlText;
        }

        /// <summary>
        /// Compares this element to the one given for equality.
        /// </summary>
        /// <param name="obj">The object for equality comparison.</param>
        /// <returns>True if both items refer to the same tag.</returns>
        public override bool Equals(object obj)
        {
            // Two items are equal when they share a tag, even if their values differ.
            DicomElementItem other = obj as DicomElementItem;
            if (other != null)
                return (other.Element.Tag == Element.Tag);
            return base.Equals(obj);
        }

        /// <summary>
        /// Returns a unique hash code for this element.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // This hash depends only on the tag, which keeps it consistent with Equals.
            return (int)Element.Tag;
        }

        /// <summary>
        /// Returns a string representation of this instance.
        /// </summary>
        /// <returns>A string representation of the element.</returns>
        public string ToExportString()
        {
            // The tag is written with ';' because the fields themselves are separated by ", ".
            return String.Format(Strings.MainForm0017,
                String.Format(Strings.MainForm0018, (short)(m_element.Tag >> 16), (short)m_element.Tag),
                m_element.Type,
                m_element.Name,
                m_conflicting ? Strings.R_MainForm0035 : m_element.Value);
        }
    }
}
