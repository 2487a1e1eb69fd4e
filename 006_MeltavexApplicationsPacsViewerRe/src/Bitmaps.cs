using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.Resources
{
    public enum BitmapSize
    {
        /// <summary>
        /// These values become part of resource file names, so changing them breaks lookups.
        /// </summary>
        Small = 16,
        Large = 48
    }

    /// <summary>
    /// Contains all bitmaps used by the application.
    /// </summary>
    public class Bitmaps
    {
        static Bitmaps()
        {
            // Read once, since the set of embedded names is fixed for the assembly.
            _resourceNames = new List<string>(typeof(Bitmaps).Assembly.GetManifestResourceNames());
        }

        /// <summary>
        /// Gets a bitmap by name.
        /// </summary>
        /// <param name="name">The name of the bitmap, with the extension but not including the path.</param>
        /// <returns>A bitmap.</returns>
        public static Bitmap GetBitmap(string name)
        {
            return new Bitmap(typeof(Bitmaps), name);
        }

        public static Bitmap GetBitmap(string name, bool offImage, BitmapSize size)
        {
            string offModifier = "";
            if (offImage)
                offModifier = "Off";

            // Builds the file name from the base name, an optional "Off" and the pixel size. For
            // example "Zoom", off, Large gives "ZoomOff48.png".
            string imageName = string.Format("{0}{1}{2}.png", name, offModifier, (int)size);
            // Manifest names carry the namespace prefix, while the Bitmap constructor takes the
            // bare name and resolves it against this type's namespace. A missing image yields null
            // instead of an exception.
            if (_resourceNames.Contains(string.Format("Meltavex.Applications.PacsViewer.Resources.{0}", imageName)))
                return new Bitmap(typeof(Bitmaps), imageName);

            return null;
        }

        /// <summary>
        /// Gets a cursor by name.
        /// </summary>
        /// <param name="name">The name of the cursor, with the extension but not including the path.</param>
        /// <returns>A cursor.</returns>
        public static Cursor GetCursor(string name)
        {
            return new Cursor(typeof(Bitmaps), name);
        }

        /// <summary>
        /// Gets an icon by name.
        /// </summary>
        /// <param name="name">The name of the icon, with the extension but not including the path.</param>
        /// <returns>An icon</returns>
        public static Icon GetIcon(string name)
        {
            return new Icon(typeof(Bitmaps), name);
        }

        #region Fields

        static List<string> _resourceNames;

        #endregion
    }
}
