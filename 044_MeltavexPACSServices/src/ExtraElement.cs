/*
 * Describes one extra element by position, tag and name; all three properties are virtual and sent
 * as data members.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [Serializable]
    [DataContract]
    public class ExtraElement
    {
        [DataMember]
        public virtual int Position { get; set; }

        [DataMember]
        public virtual string Tag { get; set; }

        [DataMember]
        public virtual string Name { get; set; }
    }
}
