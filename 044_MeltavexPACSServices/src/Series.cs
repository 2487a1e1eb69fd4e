using System;
using System.Runtime.Serialization;
using Meltavex.Utilities;

namespace Meltavex.PACS.Services
{
    [Serializable]
    [DataContract]
    public class Series
    {
        /// <summary>
        /// One series row. ID is the series key, and Study is the long key of the owning study, not
        /// its UID.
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

        [DataMember()]
        public virtual long Study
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
            // SeriesID is the series number as text, distinct from both ID and SeriesUID.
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
        public Byte Type
        {
            // A byte code, 0-255, with no enum in this type.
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
            // IsKeyImages and HasCriticalFindings default to false when the sender leaves them
            // out.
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
    }
}
