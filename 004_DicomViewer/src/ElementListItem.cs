/*
 * Turns one Element into a details-list row: the name text is followed by tag, VR and value
 * sub-items, matching the four list columns. The same strings also build a single export line.
 * Tags are looked up in a standard and a private dictionary for naming, and UID values are
 * replaced by well-known names when found.
 */
using System;
using System.Windows.Forms;
using DicomViewer;
using Meltavex.Common.DicomData;

internal class ElementListItem : ListViewItem {

    public static readonly IVrDictionary StandardTagDictionary = new VrDictionary();
    public static readonly IVrDictionary PrivateTagDictionary = new PrivateDictionary();
    
    #region metdos.publicos

    public ElementListItem(Element element) : this(element, 0u) {
    }

    /// <summary>
    /// A null element throws at once, so every later method can read m_element without checking.
    /// The one-argument constructor chains here with depth 0.
    /// </summary>
    public ElementListItem(Element element, uint depth) {
        if (element == null) {
            throw new ArgumentNullException("element");
        }
        this.m_element = element;
        this.m_depth = depth;
        
        Refresh();
    }

    /// <summary>
    /// Text is sub-item 0, so after the clear, the three added sub-items become the Tag, Type and
    /// Value columns in that order.
    /// </summary>
    public void Refresh() {
        SubItems.Clear();

        Text = this.GetName(this.m_element, this.m_depth);

        SubItems.AddRange(new ListViewSubItem[] {
            new ListViewSubItem(this, this.GetTag(this.m_element)),
            new ListViewSubItem(this, GetVr(this.m_element)),
            new ListViewSubItem(this, GetValue(this.m_element))});
    }

    /// <summary>
    /// Fields go to the format in the order tag, VR, name, value, which differs from the column
    /// order.
    /// </summary>
    public string ToExportLine() {
        return string.Format(Strings.MainForm0006,
                this.GetTag(this.m_element),
                    this.GetVr(this.m_element),
                        this.GetName(this.m_element, this.m_depth),
                            this.GetValue(this.m_element)
                                ); ;
    }

    #endregion

    #region Metodos.privados

    /// <summary>
    /// Prefixes one '&gt;' per depth level. A standard tag uses the Tag's own text, and a private
    /// tag uses its PrivateDictionary.Tags name. An unknown tag 0x00091001 at depth 2 gives
    /// "&gt;&gt;00091001".
    /// </summary>
    private string GetName(Element element, uint depth) {
        string name = string.Empty;
        string tabs = new string('>', (int) depth);

        if (StandardTagDictionary.Exists((uint) element.Tag)) {
            name = string.Format("{0}{1}", tabs, element.Tag.ToString());
        } else if (PrivateTagDictionary.Exists((uint) element.Tag)) {
            name = string.Format("{0}{1}", tabs, (Meltavex.Common.DicomData.PrivateDictionary.Tags) element.Tag);
        } else {
            name = string.Format("{0}{1}", tabs, string.Format("{0:X8}", (uint)element.Tag));
        }

        return name;
    }

    private string GetTag(Element element) {
        // Splits the 32-bit tag into its high and low 16 bits, so 0x00100010 gives "0010,0010".
        return string.Format("{0:X4},{1:X4}", (short)((uint)this.m_element.Tag >> 16), (ushort)(uint)this.m_element.Tag);
    }

    private string GetVr(Element element) {
        return element.VR.ToString();
    }

    /// <summary>
    /// A sequence yields an empty value, and VM 0 does too. Otherwise the values are joined with a
    /// backslash, so three values 1, 2 and 3 give "1\2\3". A UI value is shown by its well-known
    /// name when either table has it.
    /// </summary>
    private string GetValue(Element element) {
        string value = string.Empty;

        if (this.m_element.VR != VR.SQ) {
            var builder = new System.Text.StringBuilder();
        
            for (int index = 0; index < this.m_element.VM; index++) {
                if (index > 0) {
                    builder.Append(@"\");
                }

                string tempString = this.m_element.GetValue(index).ToString();

                if (this.m_element.VR == VR.UI) {
                    if (WellKnownASNs.Exists(tempString)) {
                        tempString = WellKnownASNs.Get(tempString).ToString();
                    } else if (WellKnownTSNs.Exists(tempString)) {
                        tempString = WellKnownTSNs.Get(tempString).ToString();
                    }
                }

                builder.Append(tempString);
            }

            value = builder.ToString();
        }
       
        return value;
    }

    #endregion
    
    #region propiedades.privadas

    // m_element
    private Element m_element;
    // m_depth
    private uint m_depth;

    #endregion

}
