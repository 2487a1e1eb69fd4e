using System.Collections.Generic;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.DocumentServices;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.Documents.Services;

namespace Meltavex.Pacs.PacsViewer
{
    /// <summary>
    /// The viewer's product definition, started by the Bootstrapper: the document service provider
    /// that every DICOM file document reads its services from (Documents), with the model registry
    /// that shares the loaded files' models, and the streaming of files from a data source that
    /// streams its images, fed in the order its prioritizer picks.
    /// </summary>
    public class PacsViewerDefinition : ProductDefinition
    {
        public override IEnumerable<string> ServiceProviders
        {
            get { return new[] { PacsServiceProviders.DocumentServiceProvider }; }
        }

        public override void InitializePackages()
        {
            new Documents.Documents(UnityContainer).Initialize();
        }

        public override void RegisterServices(string name, IPacsServiceProvider serviceProvider)
        {
            if (name != PacsServiceProviders.DocumentServiceProvider)
                return;
            serviceProvider.Components.Add(new ModelProviderService<DicomFileModel>());
            serviceProvider.Components.ServiceContainer.AddService(typeof(IDicomFileFromDatasourceRequestPrioritizer), new DicomFileLoadRequestPrioritizer());
            serviceProvider.Components.Add(new StreamDicomFileFromDatasourceRequestProcessorService());
        }
    }
}
