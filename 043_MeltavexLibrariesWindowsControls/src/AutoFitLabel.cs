/*
 * Label that maps a simple alignment choice onto TextAlign and an ellipsis choice onto
 * AutoEllipsis; both properties push their value into the underlying Label only when they are set.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Label whose text is cut with an ellipsis when it does not fit, aligned left, centre or
    /// right. AlignStyles.None leaves TextAlign as it is set.
    /// </summary>
    public class AutoFitLabel : Label
    {
        public enum AlignStyles
        {
            None,
            Left,
            Center,
            Right
        }


        public enum EllipisStyles
        {
            None,
            End
        }


        private AlignStyles alignStyle = AlignStyles.None;
        private EllipisStyles ellipisStyle = EllipisStyles.None;


        public AlignStyles AlignStyle
        {
            get
            {
                return this.alignStyle;
            }
            set
            {
                this.alignStyle = value;
                // Only the middle row of ContentAlignment is used. None falls through the switch
                // untouched, so switching from Left to None keeps MiddleLeft.
                switch (value)
                {
                    case AlignStyles.Left:
                        this.TextAlign = ContentAlignment.MiddleLeft;
                        break;
                    case AlignStyles.Center:
                        this.TextAlign = ContentAlignment.MiddleCenter;
                        break;
                    case AlignStyles.Right:
                        this.TextAlign = ContentAlignment.MiddleRight;
                        break;
                }
            }
        }


        public EllipisStyles EllipisStyle
        {
            get
            {
                return this.ellipisStyle;
            }
            set
            {
                this.ellipisStyle = value;
                // Only End turns AutoEllipsis on; None turns it off again, even if it was set
                // directly on the Label.
                this.AutoEllipsis = value == EllipisStyles.End;
            }
        }
    }
}
