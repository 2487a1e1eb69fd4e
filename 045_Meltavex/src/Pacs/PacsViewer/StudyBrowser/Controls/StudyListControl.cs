namespace Meltavex.Pacs.PacsViewer.StudyBrowser.Controls
{
    using System.Windows.Forms;

    using Meltavex.Applications.PacsViewer.AppCore.Options;
    using Meltavex.Applications.PacsViewer.Studies;
    using Meltavex.Common.Windows.Forms.DataGridViewController;
    using Meltavex.CrashLogger;
    using Meltavex.HealthInformation.Interfaces.DataAccess;
    using Meltavex.Pacs.PacsViewer.Studies.Services;
    using Meltavex.PACS.Services;
    using Meltavex.Pacs.StudyBrowserView.Controls;
    using Meltavex.Pacs.StudyBrowserView.Controls.StudyDateControl;
    using Meltavex.WindowsControls;
    using Meltavex.WindowsControls.Odyssey.DataGridViewController;

    /// <summary>
    /// Handler used to get the list control preferences.
    /// </summary>
    internal delegate void GetListControlPrefsHandler(object sender, ref ListControlPreferences prefs);
}
