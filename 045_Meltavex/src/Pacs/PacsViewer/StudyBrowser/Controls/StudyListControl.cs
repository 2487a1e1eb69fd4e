namespace Meltavex.Pacs.PacsViewer.StudyBrowser.Controls
{
    using System.Windows.Forms;

    using Meltavex.Applications.PacsViewer.AppCore.Options;
    using Meltavex.PACS.Services;

    /// <summary>
    /// Handler used to get the list control preferences.
    /// </summary>
    internal delegate void GetListControlPrefsHandler(object sender, ref ListControlPreferences prefs);
}
