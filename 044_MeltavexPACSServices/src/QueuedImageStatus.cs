using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Stored as a byte, and New = 0 is the default state of an entry.
    /// </summary>
    [DataContract]
    public enum QueuedImageStatus : byte
    {
        /// <summary>
        /// New image. Will be routed
        /// </summary>
        [EnumMember]
        New = 0,

        /// <summary>
        /// Image currently being routed. Will not 
        /// be routed
        /// </summary>
        [EnumMember]
        Routing,

        /// <summary>
        /// Image was routed, but failed and needs
        /// to be rerouted.
        /// </summary>
        [EnumMember]
        Retry,

        /// <summary>
        /// Image status is unknown. Something is wrong and
        /// the image needs to be reset to New.
        /// </summary>
        [EnumMember]
        Unknown
    }
}
