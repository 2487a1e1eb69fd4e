namespace Meltavex.Common.DicomData {
    using Meltavex.Common.DicomData;

    /// <summary>
    /// Holds information about new study and series encapsulated documents pertain to.
    /// </summary>
    public class EncapsulatedDocumentInfoForNewStudy : EncapsulatedDocumentStudyInfo {
        /// <summary>
        /// Constructor for creating new study and series for encapsulated embedded documents.
        /// </summary>
        /// <param name="studyDescription">Description of the study.</param>
        /// <param name="procedureID">Procedure ID of the bundle the embedded documents are part of.</param>
        /// <param name="accession">Accession number.</param>
        public EncapsulatedDocumentInfoForNewStudy(string studyDescription, long? procedureID, string accession) {
            // The study UID is left null here; only the series UID is generated.
            this.EncapsulateDocumentStudyInfo(studyDescription, procedureID, accession, "1");
            this.SeriesUID = DicomData.GenerateUid();
        }
    }
}
