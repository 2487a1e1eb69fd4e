/*
 * Holds one row of a filtered peer-review selection in a single data contract. Each row combines
 * study state, patient and facility keys, reviewer and reviewee names, and the review's positions
 * and comment. The values arrive already flattened: user references are bare IDs or name strings,
 * and plural-sounding fields are single strings rather than collections, so nothing here validates
 * or links them.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [DataContract]
    [Serializable]
    public class PeerReviewSelectFilteredInfo
    {
        [DataMember]
        public string       Accession               { get; set; }

        [DataMember]
        public string       StudyUID                { get; set; }

        [DataMember]
        public string       StudyID                 { get; set; }

        [DataMember]
        public string       Institution             { get; set; }

        [DataMember]
        public string       AnatomicalArea          { get; set; }

        /// <summary>
        /// RadiologistID, PhysicianID, CurrentUser and TechID are nullable, while the other integer
        /// fields default to 0 when unset.
        /// </summary>
        [DataMember]
        public int?         RadiologistID           { get; set; }
        
        [DataMember]
        public int?         PhysicianID             { get; set; }
        
        [DataMember]
        public bool         HasKeyImages            { get; set; }
        
        [DataMember]
        public bool         IsTeachingFile          { get; set; }

        [DataMember]
        public bool         IsStudyOfInterest       { get; set; }
        
        [DataMember]
        public int          Status                  { get; set; }
        
        /// <summary>
        /// LastStatusUpdate, ModifiedDate, StudyDate and LastUpdate are all non-nullable, so a
        /// missing time arrives as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime     LastStatusUpdate        { get; set; }
        
        [DataMember]
        public int?         CurrentUser             { get; set; }
        
        [DataMember]
        public DateTime     ModifiedDate            { get; set; }
        
        [DataMember]
        public int?         TechID                  { get; set; }
        
        [DataMember]
        public bool         HasReport               { get; set; }
        
        [DataMember]
        public string       Comments                { get; set; }
        
        [DataMember]
        public bool         IsValid                 { get; set; }
        
        [DataMember]
        public DateTime     StudyDate               { get; set; }
        
        /// <summary>
        /// Plural name but a single string; any multiple values must be packed into it, and nothing
        /// here splits them.
        /// </summary>
        [DataMember]
        public string       Modalities              { get; set; }
        
        [DataMember]
        public DateTime     LastUpdate              { get; set; }
        
        /// <summary>
        /// ProcedureStatus and Priority are bytes, 0–255, matching PatientStudyInfo.
        /// </summary>
        [DataMember]
        public byte         ProcedureStatus         { get; set; }
        
        [DataMember]
        public byte         Priority                { get; set; }
        
        [DataMember]
        public int          FacilityID              { get; set; }
        
        [DataMember]
        public string       SiteCode                { get; set; }

        [DataMember]
        public string       PatientID               { get; set; }

        [DataMember]
        public string       PatientGroup            { get; set; }

        [DataMember]
        public string       FacilityName            { get; set; }

        /// <summary>
        /// Reviewer and reviewee each get a first and last name pair, while UserName below stands
        /// alone.
        /// </summary>
        [DataMember]
        public string       ReviewerFirstName       { get; set; }

        [DataMember]
        public string       ReviewerLastName        { get; set; }

        [DataMember]
        public string       UserName                { get; set; }

        [DataMember]
        public string       RevieweeFirstName       { get; set; }

        [DataMember]
        public string       RevieweeLastName        { get; set; }

        /// <summary>
        /// Positions, like Modalities, is one string, and Comment here is a different member from
        /// Comments above.
        /// </summary>
        [DataMember]
        public string       Positions               { get; set; }

        [DataMember]
        public string       Comment                 { get; set; }

        /// <summary>
        /// A single string, separate from the FacilityID and FacilityName fields.
        /// </summary>
        [DataMember]
        public string       Facilities              { get; set; }
    }
}
