/*
 * Byte-backed, serializable priorities numbered by declaration order: Routine 0, Stat 1, High 2,
 * Medium 3, Low 4.
 */
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [DataContract]
    public enum StudyPriority : byte
    {
        [EnumMember]
        Routine,
        [EnumMember]
        Stat,
        [EnumMember]
        High,
        [EnumMember]
        Medium,
        [EnumMember]
        Low
    }
}
