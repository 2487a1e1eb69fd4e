using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// ComboBox that draws each ComboBoxExItem in its own ForeColor; other items, and items with
    /// ComboBoxExItem.DefaultColor, are drawn in the usual text colour.
    /// </summary>
    public class ComboBoxEx : ComboBox
    {
        public ComboBoxEx()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
        }


        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < this.Items.Count)
            {
                object item = this.Items[e.Index];
                Color color = e.ForeColor;
                ComboBoxExItem exItem = item as ComboBoxExItem;
                if (exItem != null && exItem.ForeColor != ComboBoxExItem.DefaultColor && (e.State & DrawItemState.Selected) == 0)
                {
                    color = exItem.ForeColor;
                }
                TextRenderer.DrawText(e.Graphics, this.GetItemText(item), e.Font, e.Bounds, color,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
