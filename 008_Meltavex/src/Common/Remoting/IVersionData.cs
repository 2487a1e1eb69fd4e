namespace Meltavex.Common.Remoting
{
    /// <summary>
    /// Tells the version of the server that publishes a service, e.g. "7.3.0.59".
    /// </summary>
    public interface IVersionData
    {
        /// <summary>
        /// Gets the server version as a dotted string.
        /// </summary>
        string GetVersion();
    }
}
