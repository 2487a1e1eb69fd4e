namespace Meltavex.PACS.Services
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Stored as a byte, and Missing = 0 is the default value of an uninitialised field.
    /// </summary>
    [DataContract]
    public enum ImageFileAvailability : byte
    {
        /// <summary>
        /// Image file not found
        /// </summary>
        [EnumMember]
        Missing = 0,

        /// <summary>
        /// Image file found and is valid.
        /// </summary>
        [EnumMember]
        Normal,
        
        /// <summary>
        /// Image file found, but is invalid. Corrupt.
        /// </summary>
        [EnumMember]
        Invalid,

        /// <summary>
        /// Image data is uninstantiated database pointer. Data is located
        /// externally, and needs to be retrieved from a management system.
        /// </summary>
        [EnumMember]
        Remote
    }
}
