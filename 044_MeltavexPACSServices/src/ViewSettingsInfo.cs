/*
 * Data-contract counterpart of the view setting entity, with the same seven members as non-virtual
 * auto-properties. It carries a user's window and level for a given manufacturer, modality, study
 * description and series description.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [Serializable]
    [DataContract]
    public class ViewSettingsInfo
    {
        [DataMember]
        public int UserID
        {
            get;
            set;
        }

        [DataMember]
        public string Manufacturer
        {
            get;
            set;
        }

        [DataMember]
        public string Modality
        {
            get;
            set;
        }

        [DataMember]
        public string StudyDesc
        {
            get;
            set;
        }

        [DataMember]
        public string SeriesDesc
        {
            get;
            set;
        }

        [DataMember]
        public int Window
        {
            get;
            set;
        }

        [DataMember]
        public int Level
        {
            get;
            set;
        }
    }
}
