using System;
using System.Runtime.Serialization;


namespace Meltavex.PACS.Services
{
    [Serializable]
    [DataContract]
    public class SeriesStatus
    {
        /// <summary>
        /// Status row for a series. Series holds the long key of the series it belongs to.
        /// </summary>
        [DataMember()]
        public virtual long ID
        {
            get;
            set;
        }

        [DataMember()]
        public virtual long Series
        {
            get;
            set;
        }

        /// <summary>
        /// contains compression ratio information. 
        /// 0 Compression status is unknown
        /// 1 No compression
        /// 2 Visually lossless compression detected!
        /// >2 Lossy compression
        /// </summary>
        [DataMember()]
        public virtual byte CompressionRatio
        {
            // A byte, so ratios run from 0 to 255 and cannot be fractional. The value 0 does not
            // mean "ratio zero"; it follows the code list above.
            get;
            set;
        }
    }
}
