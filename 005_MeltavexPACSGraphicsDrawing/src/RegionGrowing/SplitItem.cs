using System.Windows.Forms.Design;

namespace Meltavex.PACS.Graphics.Drawing.RegionGrowing
{
    /// <summary>
    /// Offered in the designer only for context menu strips. Clicking the item always closes the
    /// menu that holds it.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ContextMenuStrip)]
    public class SplitItem : System.Windows.Forms.ToolStripSplitButton
    {
        /// <summary>
        /// Gets a value indicating whether clicking the 
        /// item should dismiss the menu.
        /// </summary>
        protected override bool DismissWhenClicked
        {
            get
            {
                // Every click on this item should dismiss the menu
                return true;
            }
        }
    }
}
