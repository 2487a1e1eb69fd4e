/*
 * Data contract for one study: UID, accession, modality, optional date and description.
 * ProcedureCodes has no initializer, so it is null unless a caller assigns an array.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.PACS
{
    [Serializable]
    [DataContract]
    public class Study
    {
        [DataMember]
        public string StudyUID { get; set; }

        [DataMember]
        public string Modality { get; set; }

        [DataMember]
        public string Accession { get; set; }

        [DataMember]
        public DateTime? StudyDate { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public ProcedureCode[] ProcedureCodes { get; set; }
    }
}
