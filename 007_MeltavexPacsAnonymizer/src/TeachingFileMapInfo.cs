using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Meltavex.PACS.Services;

namespace Meltavex.Pacs.Anonymizer
{
    /// <summary>
    /// A teaching-file map row as the client and the anonymizer exchange it: the stored map plus
    /// the names of the anonymized patient and of the users who created and changed it. Work still
    /// in progress keeps its chosen images and patient names in OptionalSettings as XML.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TeachingFileMapInfo : TeachingFileMap
    {
        [DataMember]
        public string UniquePatientID { get; set; }

        [DataMember]
        public string AnonymizedFirstName { get; set; }

        [DataMember]
        public string AnonymizedLastName { get; set; }

        [DataMember]
        public string CreatedFirstName { get; set; }

        [DataMember]
        public string CreatedLastName { get; set; }

        [DataMember]
        public string ModifiedFirstName { get; set; }

        [DataMember]
        public string ModifiedLastName { get; set; }

        /// <summary>
        /// True copies every image of the study; false copies only the images in the settings XML.
        /// </summary>
        [DataMember]
        public bool IncludeAllImages { get; set; }

        /// <summary>
        /// Writes the in-progress settings: the source study, the patient names and, per series
        /// UID, the chosen image UIDs.
        /// </summary>
        public static string GenerateInProgressSettingXmlFromInfo(string sourceStudyUid, Dictionary<string, List<string>> imageDictionary, Dictionary<string, string> patientInfo)
        {
            var root = new XElement("InProgress", new XAttribute("SourceStudyUID", sourceStudyUid ?? String.Empty));
            if (patientInfo != null)
            {
                root.Add(new XElement("PatientInfo",
                    patientInfo.Select(pair => new XElement("Item", new XAttribute("Key", pair.Key), new XAttribute("Value", pair.Value ?? String.Empty)))));
            }
            if (imageDictionary != null)
            {
                root.Add(imageDictionary.Select(series => new XElement("Series", new XAttribute("UID", series.Key),
                    series.Value.Select(image => new XElement("Image", new XAttribute("UID", image))))));
            }
            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Reads the patient names back from the settings XML; null when there are none.
        /// </summary>
        public static Dictionary<string, string> GetInProgressPatientInfoFromSettingsXml(string settingsXml)
        {
            var root = ParseSettings(settingsXml);
            var patientInfo = root == null ? null : root.Element("PatientInfo");
            if (patientInfo == null)
            {
                return null;
            }
            return patientInfo.Elements("Item").ToDictionary(item => (string)item.Attribute("Key"), item => (string)item.Attribute("Value"));
        }

        /// <summary>
        /// Reads the chosen images from OptionalSettings, series UID to image UIDs; null when no
        /// images were saved, which means the whole study.
        /// </summary>
        public Dictionary<string, List<string>> GetInProgressImageDictonary()
        {
            var root = ParseSettings(OptionalSettings);
            if (root == null || !root.Elements("Series").Any())
            {
                return null;
            }
            return root.Elements("Series").ToDictionary(series => (string)series.Attribute("UID"),
                series => series.Elements("Image").Select(image => (string)image.Attribute("UID")).ToList());
        }

        private static XElement ParseSettings(string settingsXml)
        {
            if (String.IsNullOrEmpty(settingsXml))
            {
                return null;
            }
            var root = XElement.Parse(settingsXml);
            return root.Name == "InProgress" ? root : null;
        }
    }
}
