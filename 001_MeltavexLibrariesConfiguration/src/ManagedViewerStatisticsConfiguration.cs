using System.Xml.Serialization;

namespace Meltavex.Libraries.Configuration
{
    /// <summary>
    /// Generic configuration format that is used to hold the managed viewer statistics configuration set in Product Settings. 
    /// Values are set by the CDServer via ProductSettings and pass through the PACS Configuration to Meltavex.exe
    /// </summary>
    /// <remarks>Values loaded from configuration file</remarks>
    
    public class ManagedViewerStatisticsConfiguration
    {
        /// <summary>
        /// All fields are kept as raw strings; null when the element is missing from the XML.
        /// </summary>
        [XmlElement("ApplyToMachines")]
        public string ApplyToMachines;

        [XmlElement("LoggingElements")]
        public string LoggingElements;

        //Test Argument to provide as UTC Universal Date Time which further gets converted to Time zone specific Time
        [XmlElement("ExpirationDate")]
        public string ExpirationDate;
    }
}
