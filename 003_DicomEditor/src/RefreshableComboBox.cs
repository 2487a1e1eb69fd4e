using System.Windows.Forms;

namespace DicomEditor
{
    /// <summary>
    /// Class to expose the protected method from ComboBox, RefreshItems(), to be
    /// used publicly.
    /// </summary>
    public class RefreshableComboBox : ComboBox
    {
        /// <summary>
        /// Public method to force a refresh of the items.
        /// </summary>
        public void RefreshItems()
        {
            // This re-reads each item's display text after it has changed in place, without
            // re-adding the items.
            base.RefreshItems();
        }
    }
}
