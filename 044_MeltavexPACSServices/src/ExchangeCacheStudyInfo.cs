/*
 * Holds one study record of the exchange cache, which FullStudyCacheInfo pairs with its series.
 * Like the series class it carries only [Serializable], so every property travels through its
 * backing field. None of the properties has validation, and none has a default beyond the CLR
 * ones.
 */
using System;

namespace Meltavex.PACS.Services
{
    [Serializable]
    public class ExchangeCacheStudyInfo
    {
        // Constructors

        public ExchangeCacheStudyInfo()
        {
            // This is an empty constructor
        }

        // Properties
        public Int64        ID                              { get; set; }

        public string       StudyUID                        { get; set; }

        public Int64        ExchangeCachePatientID          { get; set; }

        public string       StudyID                         { get; set; }

        public string       ExchangeCacheServer             { get; set; }

        public string       Institution                     { get; set; }

        /// <summary>
        /// Non-nullable, so a study with no date keeps DateTime.MinValue rather than null.
        /// </summary>
        public DateTime     StudyDate                       { get; set; }

        public string       Accession                       { get; set; }

        public string       Modality                        { get; set; }

        public string       AnatomicalArea                  { get; set; }

        public bool         HasKeyImages                    { get; set; }

        public bool         IsTeachingFile                  { get; set; }

        public int          Status                          { get; set; }

        public bool         HasReport                       { get; set; }

        public string       Comments                        { get; set; }

        /// <summary>
        /// Int here but byte in PatientStudyInfo.Priority, so a copy between the two needs an
        /// explicit cast, and values above 255 do not fit there.
        /// </summary>
        public int          Priority                        { get; set; }

        public string       SiteCode                        { get; set; }

        public string       DicomDetails                    { get; set; }

        public string       InstitutionalDepartmentName     { get; set; }

        public string       AdmissionID                     { get; set; }
    }
}
