namespace Meltavex.Configuration
{
    /// <summary>
    /// The names the PACS server publishes its configuration services under.
    /// </summary>
    public enum ServiceNames
    {
        SupportedFeatures
    }
}
