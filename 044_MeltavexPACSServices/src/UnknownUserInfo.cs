/*
 * Data-contract counterpart of the unknown-user entity with the same three members, all
 * non-virtual. It declares no constructor and uses the implicit parameterless one.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [Serializable]
    [DataContract]
    public class UnknownUserInfo
    {
        [DataMember]
        public int UserID
        {
            get;
            set;
        }

        [DataMember]
        public string FirstName
        {
            get;
            set;
        }

        [DataMember]
        public string LastName
        {
            get;
            set;
        }
    }
}
