namespace Meltavex.Pacs.PacsViewer.StudyBrowser.Controls
{
    using System.Windows.Forms;

    using Meltavex.Applications.PacsViewer.AppCore.Options;
    using Meltavex.Interfaces;

    internal partial class AddTemplatesControl : UserControl
    {

    }
}
