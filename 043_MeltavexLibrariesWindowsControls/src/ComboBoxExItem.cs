using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Adds a foreground color, an image index and a mark flag to ControlItem. Equality and hashing
    /// are still ControlItem's, so items that differ only in color, image or mark compare equal.
    /// </summary>
    public class ComboBoxExItem : ControlItem
    {
        ///<summary>
        /// When used as the foreground color, this represents the default color in drawing the item, the window enabled text color.
        ///</summary>
        public static readonly Color DefaultColor = Color.FromKnownColor(KnownColor.Transparent);

        private bool _mark;
        private Color _forecolor = DefaultColor;
        private int _imageIndex = -1; // -1 == don't draw
        
        public ComboBoxExItem()
            : base()
        {
        }

        public ComboBoxExItem(object displayVal, object contextVal)
            : this(displayVal, contextVal, DefaultColor)
        {
        }

        public ComboBoxExItem(object displayVal, object contextVal, Color foreColor)
            : this(displayVal, contextVal, foreColor, -1)
        {
        }

        /// <summary>
        /// Every shorter constructor leads here, so an item built without a color or image gets
        /// DefaultColor and index -1.
        /// </summary>
        public ComboBoxExItem(object displayVal, object contextVal, Color foreColor, int imageIndex)
            : base(displayVal, contextVal)
        {
            this._imageIndex = imageIndex;
            _forecolor = foreColor;
        }

        /// <summary>
        /// In a combo or list box, can denote any color for this item. Setting to Color.Transparent draws the item with the default enabled or disabled canvas color.
        /// </summary>
        public Color ForeColor
        {
            get { return _forecolor; }
            set { _forecolor = value; }
        }

        /// <summary>
        /// If not -1, then this is in index into the optional ImageList the parent combo or list box can have.
        /// </summary>
        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; }
        }

        /// <summary>
        /// Used for marking items.
        /// </summary>
        public bool Mark
        {
            get
            {
                return this._mark;
            }
            set
            {
                this._mark = value;
            }
        }
    }
}
