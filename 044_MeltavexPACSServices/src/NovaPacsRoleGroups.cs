/*
 * Two serializable role groups: Radiologists is 0, Physicians is 1.
 */
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [DataContract]
    public enum NovaPacsRoleGroups
    {
        [EnumMember]
        Radiologists,

        [EnumMember]
        Physicians
    }
}
