using Meltavex.Common.Configuration;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace  Meltavex.Libraries.Configuration
{
    /// <summary>
    /// Manages the configuration for Performance settings
    /// Performance settings that are loaded from the configuration file (via deserialization)
    /// and the processing of updates to configuration file from the server.
    /// </summary>
    public class PerformanceConfigurationProcessor : IConfigurationProcessor
    {
        #region Constructors
        public PerformanceConfigurationProcessor()
        {
        }
        #endregion

        #region IConfigurationProcessor Implementation
        /// <summary>
        /// Provides access to the current configuration of the Performance Policy 
        /// </summary>
        private PerformanceConfiguration configuration = new PerformanceConfiguration() ;
        /// <summary>
        /// Every assignment, including reverting to defaults, raises
        /// PerformanceConfigurationChanged, even when the values are unchanged.
        /// </summary>
        public PerformanceConfiguration Configuration
        {
            get 
            {
                return configuration;
            }
            private set
            {
                configuration = value;

                OnConfigurationChanged();
            }
        }

        /// <summary>
        /// Retrieves the name of the configuration type managed by this processor, 
        /// which is used when matching configuration events to processors.
        /// </summary>
        public string ConfigurationType
        {
            get 
            {
                // Must match the type name on incoming configuration events, or this processor
                // will not receive them.
                return "Performance";
            }
        }

        /// <summary>
        /// Instructs the Processor to deserialize the configuration from the Configuration Values passed.  
        /// </summary>
        public void Process(Meltavex.Common.Configuration.Configuration configuration)
        {
            ApplyConfiguration(configuration.GetValueAsString());
        }

        /// <summary>
        /// Instructs the processor to apply the default configuration
        /// </summary>
        public void RevertToDefault()
        {
            Configuration = new PerformanceConfiguration();
        }

        #endregion

        #region Private Helper Functions
        /// <summary>
        /// Deserializes the configuration from xml and configures the rules 
        /// for execution of Performance.
        /// </summary>
        protected void ApplyConfiguration(string contents)
        {
            // DTDs are prohibited and no resolver is set, so the XML cannot pull in external
            // entities or files.
            using (TextReader reader = new StringReader(contents))
            using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                var serializer = new XmlSerializer(typeof(PerformanceConfiguration));
                // Assigning through the property raises the change notification. Malformed XML
                // throws before assignment, so the previous configuration and listeners stay
                // untouched.
                Configuration = serializer.Deserialize(xmlReader) as PerformanceConfiguration;
            }
        }

        /// <summary>
        /// Raises Configuration Changed event notification
        /// </summary>
        protected virtual void OnConfigurationChanged()
        {
            // Passes this processor as the payload so listeners can read the new Configuration.
            ConfigurationMediator.Instance.NotifyColleagues(ConfigurationMessages.PerformanceConfigurationChanged, this);
        }
        #endregion
    }

}
