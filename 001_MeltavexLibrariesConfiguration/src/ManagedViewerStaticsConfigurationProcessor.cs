using Meltavex.Common.Configuration;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Meltavex.Libraries.Configuration
{
    /// <summary>
    /// Manages the configuration for ManagedViewerStaticsConfigurationProcessor settings
    /// which are loaded from the configuration file (via deserialization)
    /// and the processing of updates to configuration file from the server.
    /// </summary>
    public class ManagedViewerStaticsConfigurationProcessor : IConfigurationProcessor
    {
        #region Constructors
        public ManagedViewerStaticsConfigurationProcessor()
        {
        }
        #endregion

        #region IConfigurationProcessor Implementation
        /// <summary>
        /// Provides access to the current configuration 
        /// </summary>
        private ManagedViewerStatisticsConfiguration configuration = new ManagedViewerStatisticsConfiguration();
        /// <summary>
        /// Every assignment raises ViewerStatisticsConfigurationChanged.
        /// </summary>
        public ManagedViewerStatisticsConfiguration Configuration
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
        /// Per-instance constant; not read anywhere in this class.
        /// </summary>
        public readonly int MaxDaysForLogging = 30;
        /// <summary>
        /// Retrieves the name of the configuration type managed by this processor, 
        /// which is used when matching configuration events to processors.
        /// </summary>
        public string ConfigurationType
        {
            get
            {
                // Must equal the server's configuration type name exactly for events to route to
                // this processor.
                return "PACS Managed Viewer Statistics";
            }
        }

        /// <summary>
        /// Instructs the Processor to deserialize the configuration from the Configuration Values passed.  
        /// </summary>
        public void Process(Meltavex.Common.Configuration.Configuration configuration)
        {
            // Null configuration throws; the XML value must deserialize to
            // ManagedViewerStatisticsConfiguration.
            ApplyConfiguration(configuration.GetValueAsString());
        }

        /// <summary>
        /// Instructs the processor to apply the default configuration
        /// </summary>
        public void RevertToDefault()
        {
            Configuration = new ManagedViewerStatisticsConfiguration();
        }
        #endregion

        #region Private Helper Functions
        /// <summary>
        /// Deserializes the configuration from xml and applies it 
        /// as the managed viewer statistics configuration.
        /// </summary>
        protected void ApplyConfiguration(string contents)
        {
            // DTD processing is prohibited and the resolver is null, so the XML cannot load
            // external entities.
            using (TextReader reader = new StringReader(contents))
            using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                var serializer = new XmlSerializer(typeof(ManagedViewerStatisticsConfiguration));
                // A parse failure throws before assignment, leaving the previous configuration and
                // listeners unchanged.
                Configuration = serializer.Deserialize(xmlReader) as ManagedViewerStatisticsConfiguration;
            }
        }

        /// <summary>
        /// Raises Configuration Changed event notification
        /// </summary>
        protected virtual void OnConfigurationChanged()
        {
            ConfigurationMediator.Instance.NotifyColleagues(ConfigurationMessages.ViewerStatisticsConfigurationChanged, this);
        }
        #endregion
    }

}
