namespace Meltavex.Pacs.PacsViewer
{
    using System.Windows.Forms;

    using Meltavex.Applications.PacsViewer.Common;
    using Meltavex.Applications.PacsViewer.Common.Models;
    using Meltavex.Applications.PacsViewer.DicomViewer;
    using Meltavex.Common;
    using Meltavex.Common.Options.Interfaces;
    using Meltavex.Diagnostics;
    using Meltavex.DicomLib.DicomData;
    using Meltavex.Libraries.DicomData;
    using Meltavex.Libraries.DicomData.Services;
    using Meltavex.Pacs.ComponentModel.Composite.Registration;
    using Meltavex.Pacs.ComponentModel.Messages;
    using Meltavex.Pacs.ComponentModel.Services.Interfaces;
    using Meltavex.Pacs.Common.Databases;
    using Meltavex.Pacs.Common.Interfaces.Databases;
    using Meltavex.Pacs.CrossLibrary.Interfaces;
    using Meltavex.Pacs.DataManagement.Primitives;
    using Meltavex.Pacs.DicomViewer.Interfaces;
    using Meltavex.Pacs.Documents;
    using Meltavex.Pacs.Dose.Interfaces;
    using Meltavex.Pacs.FacilitySetting.Controls;
    using Meltavex.Pacs.FacilitySetting.Interfaces;
    using Meltavex.Pacs.Messages;
    using Meltavex.Pacs.Messages.PacsMessages;
    using Meltavex.PACS.Services;
    using Meltavex.Pacs.PacsViewer.Batch.Messages.MediatorModels;
    using Meltavex.Pacs.PacsViewer.Batch.Messages.Messages;
    using Meltavex.Pacs.PacsViewer.Batch.Messages.Mediators;
    using Meltavex.Pacs.PacsViewer.Batch.Messages.MessageFactories;
    using Meltavex.Pacs.PacsViewer.Messages.Processors;
    using Meltavex.Pacs.PacsViewer.SelectPatient;
    using Meltavex.Pacs.PacsViewer.Strings.Controls;
    using Meltavex.Pacs.RequestHandler;
    using Meltavex.Pacs.RequestHandler.WebService;
    using Meltavex.Pacs.StudyBrowserView.Controls;
    using Meltavex.Pacs.StudyBrowserView.Messages.MessageFactories;
    using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
    using Meltavex.Pacs.StudyBrowserView.Models;
    using Meltavex.Pacs.StudyBrowserView.Services;
    using Meltavex.Pacs.StudyBrowserView.Settings;
    using Meltavex.Pacs.StudyBrowserView.ViewModels.Messages;
    using Meltavex.Pacs.ViewerBatch.Messages.Messages;
    using Meltavex.Pacs.ViewerDependencies.Messaging.EventArgsModel;
    using Meltavex.Pacs.ViewerDependencies.Messaging.Messages;
    using Meltavex.Remoting.Common;
    using Meltavex.Utilities;
    using Meltavex.WindowsControls;
    using Meltavex.WindowsControls.Odyssey;
    using Meltavex.WindowsControls.Odyssey.DataGridViewController;

    using Prism = Meltavex.Pacs.ComponentModel.Composite.Presentation;

    internal partial class ViewerForm
    {

    }
}
