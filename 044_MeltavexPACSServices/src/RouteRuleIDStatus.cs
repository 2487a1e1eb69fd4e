/*
 * Holds one serializable value, InvalidID, fixed at -1.
 */
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [DataContract]
    public enum RouteRuleIDStatus
    {
        [EnumMember]
        InvalidID = -1,
    }
}
