/*
 * Data contract pairing a procedure code with its description; Study holds an array of these.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.PACS
{
    [Serializable]
    [DataContract]
    public class ProcedureCode
    {
        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Code { get; set; }
    }
}
