namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// Applies one type of server configuration in this program.
    /// </summary>
    public interface IConfigurationProcessor
    {
        /// <summary>
        /// The configuration type this processor handles.
        /// </summary>
        string ConfigurationType { get; }

        void Process(Configuration configuration);

        /// <summary>
        /// Applies the defaults, when the server has no configuration of this type.
        /// </summary>
        void RevertToDefault();
    }
}
