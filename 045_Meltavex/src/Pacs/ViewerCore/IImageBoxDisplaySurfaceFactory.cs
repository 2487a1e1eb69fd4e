namespace Meltavex.Pacs.ViewerCore
{
    using Meltavex.Pacs.ViewerDependencies;

    /// <summary>
    /// A plug-in factory that creates <see cref="ImageBoxDisplaySurface"/> instances.
    /// </summary>
    internal interface IImageBoxDisplaySurfaceFactory : IPlugInFactory<ImageBoxDisplaySurface>
    {
    }
}
