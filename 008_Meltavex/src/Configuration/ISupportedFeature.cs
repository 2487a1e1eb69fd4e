namespace Meltavex.Configuration
{
    /// <summary>
    /// The server service that lists the features the PACS server supports.
    /// </summary>
    public interface ISupportedFeature
    {
        string[] GetAllFeatures();
    }
}
