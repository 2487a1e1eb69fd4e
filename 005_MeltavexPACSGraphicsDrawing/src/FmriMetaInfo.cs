/*
 * Metadata for one saved fMRI series (patient, study, series description and save time), each
 * property written as an XML attribute by XmlSerializer.
 */
#region

using System;
using System.Xml.Serialization;

#endregion

namespace Meltavex.PACS.Graphics.Drawing
{
    public class FmriMetaInfo : SerializingBase
    {
        [XmlAttribute("patientID")] public string PatientID { get; set; }

        [XmlAttribute("studyID")] public string StudyID { get; set; }

        [XmlAttribute("seriesDescription")] public string SeriesDescription { get; set; }

        [XmlAttribute("saveTime")] public DateTime SaveTime { get; set; }
    }
}
