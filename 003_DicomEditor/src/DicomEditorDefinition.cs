using System.Collections.Generic;
using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DicomEditor
{
    /// <summary>
    /// The product definition the editor's plug-in host starts with. The editor works on local
    /// files only, so it names no service providers and loads no packages.
    /// </summary>
    public class DicomEditorDefinition : ProductDefinition
    {
        public override IEnumerable<string> ServiceProviders
        {
            get { return new string[0]; }
        }

        public override void InitializePackages()
        {
        }

        public override void RegisterServices(string name, IPacsServiceProvider serviceProvider)
        {
        }
    }
}
