namespace Meltavex.Common.DicomData {
    /// <summary>
    /// Base for <see cref="EncapsulatedDocumentInfoForNewStudy"/> and <see cref="EncapsulatedDocumentInfoForExistingStudy"/>.
    /// </summary>
    public abstract class EncapsulatedDocumentStudyInfo {
        private string _StudyUID;
        private string _SeriesUID;
        private string _StudyDescription;
        private string _SeriesDescription;
        private string _StudyID;
        /// <summary>
        /// Nullable so a document with no procedure is distinct from one whose procedure ID is
        /// zero.
        /// </summary>
        private long? _ProcedureID;
        private string _Accession;

        /// <summary>
        /// Represents Study UID (0020,000D) attribute.
        /// </summary>
        public string StudyUID {
            get { return _StudyUID; }
            set { _StudyUID = value; }
        }

        /// <summary>
        /// Represents Series UID (0020,000E) attribute.
        /// </summary>
        public string SeriesUID {
            get { return _SeriesUID; }
            set { _SeriesUID = value; }
        }

        /// <summary>
        /// Represents Study Description (0008,1030) attribute.
        /// </summary>
        public string StudyDescription {
            get { return _StudyDescription; }
            set { _StudyDescription = value; }
        }

        /// <summary>
        /// Represents Series Description (0008,103E) attribute.
        /// </summary>
        public string SeriesDescription {
            get { return _SeriesDescription; }
            set { _SeriesDescription = value; }
        }

        /// <summary>
        /// Represents Study ID (0020,0010) attribute.
        /// </summary>
        public string StudyID {
            get { return _StudyID; }
            set { _StudyID = value; }
        }

        /// <summary>
        /// Represents Procedure ID of Encapsulated Embedded Document
        /// </summary>
        public long? ProcedureID {
            get { return _ProcedureID; }
            set { _ProcedureID = value; }
        }

        /// <summary>
        /// Represents Accession Number.
        /// </summary>
        public string Accession {
            get { return _Accession; }
            set { _Accession = value; }
        }

        /// <summary>
        /// Protected method that encapsulates the code for inherited classes.
        /// </summary>
        /// <param name="studyDescription">Study Description.</param>
        /// <param name="procedureID">Procedure ID.</param>
        /// <param name="accession">Accession Number.</param>
        /// <param name="studyID">Study (Exam) ID; Default value is 1.</param>
        protected void EncapsulateDocumentStudyInfo(string studyDescription, long? procedureID, string accession, string studyID = "1") {
            // The description is stored as given, and the series UID is never set here, so each
            // derived constructor must assign it itself.
            this.StudyDescription = studyDescription;
            this.StudyID = studyID;
            this.ProcedureID = procedureID;
            this.Accession = accession;
        }
    }
}
