namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// Server service ("ConfigurationStore") holding the configurations pushed to programs.
    /// </summary>
    public interface IConfigurationStore
    {
        /// <summary>
        /// The configuration of the given type, or null when the server has none.
        /// </summary>
        Configuration GetConfiguration(string configurationType);
    }
}
