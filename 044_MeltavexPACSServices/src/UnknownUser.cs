/*
 * Serializable data-contract entity that holds a user ID with a first and last name, all as
 * virtual auto-properties. UserID defaults to 0 and the names to null until they are set.
 */
using System;
using System.Runtime.Serialization;
using Meltavex.Utilities;
using Meltavex.Common.Remoting;

namespace Meltavex.PACS.Services
{
    [Serializable]
    [DataContract]
    public class UnknownUser
    {
        [DataMember]
        public virtual int UserID
        {
            get;
            set;
        }

        [DataMember]
        public virtual string FirstName
        {
            get;
            set;
        }

        [DataMember]
        public virtual string LastName
        {
            get;
            set;
        }

        public UnknownUser() { }
    }

}
