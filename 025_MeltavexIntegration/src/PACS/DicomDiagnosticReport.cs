/*
 * Carries a signed diagnostic report together with the study, accession, patient identity and
 * encounter it belongs to. The rendered report is held as raw PDF bytes.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.PACS
{
    [Serializable]
    [DataContract]
    public class DicomDiagnosticReport
    {
        public string StudyUID { get; set; }

        public string AccessionNumber { get; set; }

        public string PatientID { get; set; }

        public string PatientGroup { get; set; }

        public string PatientLastName { get; set; }

        public string PatientFirstName { get; set; }

        /// <summary>
        /// EncounterDate and SignedDate are non-nullable, so if never set they read as
        /// DateTime.MinValue, while DateOfBirth stays null.
        /// </summary>
        public DateTime EncounterDate { get; set; }

        public Nullable<System.DateTime> DateOfBirth { get; set; }

        public byte[] PdfBytes { get; set; }

        public long ReportID { get; set; }

        public System.DateTime SignedDate  { get; set; }

        public long ProcedureID { get; set; }
    }
}
