namespace Meltavex.Pacs.ViewerCore
{
    /// <summary>
    /// A display surface that an image box takes from a plug-in factory of the
    /// <see cref="IImageBoxDisplaySurfaceFactoryService"/>; the concrete surfaces (cine, MIP/MPR,
    /// tiled) derive from it.
    /// </summary>
    internal abstract class ImageBoxDisplaySurface
    {
    }
}
