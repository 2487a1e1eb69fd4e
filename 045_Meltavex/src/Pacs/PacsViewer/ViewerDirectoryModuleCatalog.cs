using Microsoft.Practices.Composite.Modularity;

namespace Meltavex.Pacs.PacsViewer
{
    /// <summary>
    /// The viewer's module catalog: the modules found in the assemblies of ModulePath (the
    /// executable's folder, set by the Bootstrapper).
    /// </summary>
    internal class ViewerDirectoryModuleCatalog : DirectoryModuleCatalog
    {
    }
}
