using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Pacs.PacsViewer.StudyBrowser
{
    /// <summary>
    /// The table of studies of the study browser. A row whose images are held in the cache data
    /// source is written in FONT_STYLE_CACHED_RECORD.
    /// </summary>
    internal class StudyViewTableControl : ListView
    {
        public static readonly Font FONT_STYLE_CACHED_RECORD = new Font(Control.DefaultFont, FontStyle.Bold);
    }
}
