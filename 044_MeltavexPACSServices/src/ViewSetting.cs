/*
 * Serializable data-contract entity for a stored window and level pair. It is keyed by user and by
 * image context: manufacturer, modality, study description and series description. All members are
 * virtual auto-properties, and Window and Level are plain ints, so unset values read as 0.
 */
using System;
using Meltavex.Common.Remoting;
using Meltavex.HealthInformation;
using System.Runtime.Serialization;
using Meltavex.Utilities;

namespace Meltavex.PACS.Services
{
    [Serializable]
    [DataContract]
    public class ViewSetting
    {
        [DataMember]
        public virtual int UserID
        {
            get;
            set;
        }

        [DataMember]
        public virtual string Manufacturer
        {
            get;
            set;
        }

        [DataMember]
        public virtual string Modality
        {
            get;
            set;
        }

        [DataMember]
        public virtual string StudyDesc
        {
            get;
            set;
        }

        [DataMember]
        public virtual string SeriesDesc
        {
            get;
            set;
        }

        [DataMember]
        public virtual int Window
        {
            get;
            set;
        }

        [DataMember]
        public virtual int Level
        {
            get;
            set;
        }
    }
}
