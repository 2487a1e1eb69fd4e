namespace Meltavex.Common.DicomData {
    using Meltavex.Common.DicomData;

    /// <summary>
    /// Holds information about new series encapsulated documents pertain to in existing study.
    /// </summary>
    public class EncapsulatedDocumentInfoForExistingStudy : EncapsulatedDocumentStudyInfo {
        /// <summary>
        /// Constructor for creating new series for encapsulated embedded documents in exiting study.
        /// </summary>
        /// <param name="studyUID">Study UID of the study the embedded documents will be added to.</param>
        /// <param name="procedureID">Procedure ID of the bundle the embedded documents are part of.</param>
        /// <param name="accession">Accession number.</param>
        public EncapsulatedDocumentInfoForExistingStudy(string studyUID, long? procedureID, string accession) {
            // An existing study keeps its own description, so an empty one is stored; the caller's
            // study UID is kept and a fresh series UID is generated for each instance.
            this.EncapsulateDocumentStudyInfo(string.Empty, procedureID, accession, "1");
            this.StudyUID = studyUID;
            this.SeriesUID = DicomData.GenerateUid();
        }        
    }
}
