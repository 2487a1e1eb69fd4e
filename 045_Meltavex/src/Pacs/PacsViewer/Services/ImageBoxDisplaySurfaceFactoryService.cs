/*
 * Adds no members; it binds the generic plug-in factory service to display-surface factories.
 */
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.ViewerDependencies;

namespace Meltavex.Pacs.PacsViewer.Services
{
    sealed class ImageBoxDisplaySurfaceFactoryService : PlugInFactoryService<IImageBoxDisplaySurfaceFactory>, IImageBoxDisplaySurfaceFactoryService
    {
    }
}
