using System;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// This is marked Serializable with no DataContract, so serialization works on the private
    /// fields by name. Renaming a field changes the wire format.
    /// </summary>
    [Serializable]
    public class ReportData
    {
        private bool _studyHasDicomWrappedReport;
        private byte[] _rawBytes;
        private string _mimeType;
        private long _procedureID;
        /// <summary>
        /// ContentDate is a non-nullable DateTime, so a report with no date set carries
        /// DateTime.MinValue.
        /// </summary>
        private DateTime _contentDate;

        /// <summary>
        /// Flags if this or any other report for this study is a dicom-wrapped report.  Used client-side to determine display.
        /// DICOM wrapped reports are either:
        ///    1. a Document type IHE Structured Report, or
        ///    2. DICOM coded reports where concept name = (281020-SC-DCM) - because we can't generate all 404 DICOM SR templates.
        /// </summary>
        public bool StudyHasDicomWrappedReport
        {
            get { return _studyHasDicomWrappedReport; }
            set { _studyHasDicomWrappedReport = value; }
        }

        /// <summary>
        /// Report data bytes, if data is text, this would be encoded as UTF-8.  Perhaps someday they will be DICOM HTML docs...
        /// </summary>
        public byte[] RawBytes
        {
            get { return _rawBytes; }
            set { _rawBytes = value; }
        }
            
        /// <summary>
        /// Short string for mime type of report.  Useful for quickly determining what form of report this is.
        /// </summary>
        public string MimeType
        {
            get { return _mimeType; }
            set { _mimeType = value; }
        }

        /// <summary>
        /// ProcedureID for this report.  If various multiple reports for the same patient exist.  This is useful in determining
        /// if we should try and also show those other reports.
        /// </summary>
        public long ProcedureID
        {
            get { return _procedureID; }
            set { _procedureID = value; }
        }

        /// <summary>
        /// Date the report was finalized.  This is useful in determining
        /// if we should try and also show those other reports.
        /// </summary>
        public DateTime ContentDate
        {
            get { return _contentDate; }
            set { _contentDate = value; }
        }
    }
}
