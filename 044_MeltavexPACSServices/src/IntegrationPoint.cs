/*
 * Holds a location and a set of integration URLs, which XmlSerializer writes as XML attributes on
 * one element rather than as child elements, and can produce a copy of itself.
 */
using System;
using System.Xml.Serialization;

namespace Meltavex.PACS.Services
{
    [Serializable]
    public class IntegrationPoint
    {
        [XmlAttribute]
        public String Location;

        [XmlAttribute]
        public String ReportURL;

        [XmlAttribute]
        public String ReportManagerURL;

        [XmlAttribute]
        public String OrthoTemplatesURL;

        [XmlAttribute]
        public String ViewStudyOnOtherWorkstationURL;

        [XmlAttribute]
        public String Web3dURL;

        [XmlAttribute]
        public String DocumentsURL;

        /// <summary>
        /// Copies all seven fields into a new instance; since strings are immutable, changing a
        /// field on the copy never changes the original.
        /// </summary>
        public IntegrationPoint Clone()
        {
            return new IntegrationPoint
            {
                Location = Location,
                ReportURL = ReportURL,
                ReportManagerURL = ReportManagerURL,
                OrthoTemplatesURL = OrthoTemplatesURL,
                ViewStudyOnOtherWorkstationURL = ViewStudyOnOtherWorkstationURL,
                Web3dURL = Web3dURL,
                DocumentsURL = DocumentsURL
            };
        }
    }
}
