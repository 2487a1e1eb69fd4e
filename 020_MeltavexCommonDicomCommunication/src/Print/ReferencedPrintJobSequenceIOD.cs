using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
    /// <summary>
    /// Referenced Print Job Sequence IOD allows getting and setting the referenced print job.
    /// </summary>
    public sealed class ReferencedPrintJobSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructor creates element list for use in interface.
        /// </summary>
        public ReferencedPrintJobSequenceIOD() : base(VrDictionary.Tags.ReferencedPrintJobSequenceRetired) { }
        /// <summary>
        /// Constructor to wrap an element.
        /// </summary>
        /// <param name="e">
        /// Element to wrap.
        /// </param>
        /// <exception cref="System.ApplicationException">
        /// Element tag is incorrect for this sequence.
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// Element is null.
        /// </exception>
        public ReferencedPrintJobSequenceIOD(Element e) : base(e)
        {
            if (e == null) throw new ArgumentNullException("e");
            // Both the referenced print job sequence tag and the print job sequence tag are
            // accepted, so one wrapper serves both.
            if ((e.Tag != VrDictionary.Tags.ReferencedPrintJobSequenceRetired) &&
                (e.Tag != VrDictionary.Tags.ReferencedPrintJobSequencePullStoredPrint)) throw new ApplicationException("Invalid element for REFERENCED_PRINT_JOB_SEQUENCE");
        }

        #region Referenced Print Job Sequence Properties

        /// <summary>
        /// Read as an abstract syntax but written through SetUid, both on item 0.
        /// </summary>
        public AbstractSyntax ReferencedSOPClassUID
        {
            get { return GetASN(VrDictionary.Tags.ReferencedSopClassUid, 0); }
            set { SetUid(VrDictionary.Tags.ReferencedSopClassUid, value, 0); }
        }
        public Uid ReferencedSOPInstanceUID
        {
            get { return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid, 0); }
            set { SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value, 0); }
        }
        public string PrintJobID
        {
            get { return GetString(VrDictionary.Tags.PrintJobId); }
            set
            {
                // A null job ID is refused rather than written; an empty string is allowed.
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.PrintJobId, VR.SH, value);
            }
        }
        #endregion
    }
}
