using System.Drawing;
using System.Runtime.InteropServices;

namespace Meltavex.PACS.Graphics.Win32
{
    /// <summary>
    /// The user32 RECT: left, top, right and bottom edges in pixels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public Rectangle ToRectangle()
        {
            return Rectangle.FromLTRB(Left, Top, Right, Bottom);
        }
    }
}
