namespace Meltavex.Pacs.PacsViewer
{
    using System.Windows.Forms;

    using Meltavex.Applications.PacsViewer.DicomViewer;
    using Meltavex.Common;
    using Meltavex.Pacs.DicomViewer.Interfaces;
    using Meltavex.Pacs.Documents;
    using Meltavex.PACS.Services;
    using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
    using Meltavex.Pacs.StudyBrowserView.Models;
    using Meltavex.Utilities;


    internal partial class ViewerForm
    {

    }
}
