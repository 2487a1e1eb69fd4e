using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls.Resources.Bitmaps
{
    /// <summary>
    /// Loads bitmaps, cursors and icons embedded as resources beside this class.
    /// </summary>
    public class Bitmaps
    {
        public static Bitmap GetBitmap(string name)
        {
            // The name is resolved relative to this class's namespace. A missing resource throws
            // an ArgumentException.
            return new Bitmap(typeof(Bitmaps), name);
        }

        /// <summary>
        /// Loads a png named after the image, its off state and its size.
        /// </summary>
        public static Bitmap GetBitmap(string name, bool offImage, BitmapSize size)
        {
            string offSuffix = "";

            if (offImage)
            {
                offSuffix = "Off";
            }

            // The name is built from the image name, the optional "Off" suffix and the pixel size.
            // For example, ("Save", true, Small) loads "SaveOff16.png".
            return new Bitmap(typeof(Bitmaps), string.Format("{0}{1}{2}.png", name, offSuffix, (int)size));
        }

        public static Cursor GetCursor(string name)
        {
            return new Cursor(typeof(Bitmaps), name);
        }

        public static Icon GetIcon(string name)
        {
            return new Icon(typeof(Bitmaps), name);
        }
    }
}
