namespace Meltavex.Pacs.ViewerCore
{
    using Meltavex.Pacs.ViewerDependencies;

    /// <summary>
    /// A service which manages the image box display surface factories.
    /// </summary>
    internal interface IImageBoxDisplaySurfaceFactoryService
        : IPlugInFactoryService<IImageBoxDisplaySurfaceFactory>
    {
    }
}
