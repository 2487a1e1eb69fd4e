using System;
using System.Runtime.Serialization;
using Meltavex.PACS.Services;


namespace Meltavex.PACS.Services
{
    [Serializable]
    [DataContract]
    public class SeriesStudyInfo
    {
        /// <summary>
        /// Same members as Series, but the owning study is given by its StudyUID string instead of
        /// the long Study key.
        /// </summary>
        [DataMember()]
        public virtual long ID
        {
            get;
            set;
        }

        [DataMember()]
        public virtual string SeriesUID
        {
            get;
            set;
        }

        /// <summary>
        /// A value that represents the series number as defined in the dicom series description.
        /// </summary>
        [DataMember()]
        public virtual string SeriesID
        {
            // The series number is kept as text.
            get;
            set;
        }

        /// <summary>
        /// The last modified date of this series
        /// </summary>
        [DataMember()]
        public virtual DateTime ModifiedDate
        {
            // Non-nullable, so an unset date shows as DateTime.MinValue.
            get;
            set;
        }

        /// <summary>
        /// This string represents the modality of the series.
        /// </summary>
        [DataMember()]
        public virtual string Modality
        {
            get;
            set;
        }

        /// <summary>
        /// The series type.
        /// </summary>
        [DataMember()]
        public virtual Byte Type
        {
            // A raw byte code, 0-255.
            get;
            set;
        }

        /// <summary>
        /// This is the series description as set by the acquisition device.
        /// </summary>
        [DataMember()]
        public virtual string Description
        {
            get;
            set;
        }

        /// <summary>
        /// The number of images in this series.
        /// </summary>
        [DataMember()]
        public virtual int NumImages
        {
            // An int, so the value 0 cannot be told apart from an unknown count.
            get;
            set;
        }

        /// <summary>
        /// a flag that indicates if this series is a key images series.
        /// </summary>
        [DataMember()]
        public virtual Boolean IsKeyImages
        {
            get;
            set;
        }

        /// <summary>
        /// a flag that indicates if this series has critical findings.
        /// </summary>
        [DataMember()]
        public virtual Boolean HasCriticalFindings
        {
            get;
            set;
        }

        /// <summary>
        /// The manufacturer of the acquisition device
        /// </summary>
        [DataMember()]
        public virtual string Manufacturer
        {
            get;
            set;
        }

        /// <summary>
        /// A string UID that matches Study.StudyUID, not the numeric Study.ID.
        /// </summary>
        [DataMember()]
        public virtual String StudyUID
        {
            get;
            set;
        }
    }
}
