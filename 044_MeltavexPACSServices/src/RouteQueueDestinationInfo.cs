using System;
using System.Runtime.Serialization;


namespace Meltavex.PACS.Services
{
    /// <summary>
    /// This contains all the info about a destination that is used in the
    /// adding of new routing rules
    /// </summary>
    [Serializable]
    [DataContract]
    public class RouteQueueDestinationInfo
    {
        /// <summary>
        /// the destination ID of the selected destination
        /// </summary>
        [DataMember()]
        public int DestinationID
        {
            // Pairs a destination with its type code. It carries no name or address, so those must
            // be looked up separately.
            get;
            set;
        }

        /// <summary>
        /// the type of the selected destination
        /// </summary>
        [DataMember()]
        public byte Type
        {
            // A raw byte code, 0-255, with no enum mapping in this type.
            get;
            set;
        }
    }
}
