using System.Xml.Serialization;

namespace Meltavex.Libraries.Configuration
{
    /// <summary>
    /// Generic configuration format that is used to hold the performance configuration set in Product Settings. 
    /// Values are set by the CDServer via ProductSettings and pass through the PACS Configuration to Meltavex.exe
    /// </summary>
    /// <remarks>Values loaded from configuration file</remarks>
    
    public class PerformanceConfiguration
    {
        /// <summary>
        /// Deserialized from the server-pushed XML; when the element is absent, the field keeps its
        /// true initialiser.
        /// </summary>
        [XmlElement("AllowAutoSearch")]
        public bool AllowAutoSearch = true;
    }
}
