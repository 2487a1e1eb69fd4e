using System.Collections.Generic;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.Documents.Services;

namespace Meltavex.Pacs.DicomEditor
{
    /// <summary>
    /// The product definition the editor's plug-in host starts with. The editor works on local
    /// files only, so it names just the document service provider, whose model registry lets the
    /// opened files share their parsed models.
    /// </summary>
    public class DicomEditorDefinition : ProductDefinition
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
            if (name == PacsServiceProviders.DocumentServiceProvider)
                serviceProvider.Components.Add(new ModelProviderService<DicomFileModel>());
        }
    }
}
