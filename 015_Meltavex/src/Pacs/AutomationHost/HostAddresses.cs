/*
 * Fixed local HTTP base addresses, one per hosted application, each on its own port.
 */
namespace Meltavex.Pacs.AutomationHost
{
    public static class HostAddresses
    {
        public const string RemoteDataService = "http://localhost:4090/RemoteDataServiceHost";
        public const string ImageProcessor = "http://localhost:4092/ImageProcessorHost";
        public const string PacsViewer = "http://localhost:4091/PACSViewerHost";
    }
}
