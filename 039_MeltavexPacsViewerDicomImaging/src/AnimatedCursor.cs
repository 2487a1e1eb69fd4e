/*
 * Holds an icon with a draw flag, current and last positions and a size; a new instance starts
 * undrawn at the origin, sized 32 by 32.
 */
using System.Drawing;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class AnimatedCursor
    {
        public AnimatedCursor(Icon icon)
        {
            this.Icon = icon;
            Draw = false;
            CurrentLocation = new Point(0, 0);
            LastLocation = new Point(0, 0);
            Size = new Size(32, 32);
        }
        /// <summary>
        /// Icon can only be set through the constructor.
        /// </summary>
        public Icon Icon { get; private set; }
        public bool Draw { get; set; }
        public Point CurrentLocation { get; set; }
        public Point LastLocation { get; set; }
        public Size Size { get; set; }
    }
}
