using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
    /// <summary>
    /// Referenced Stored Print Sequence IOD allows getting and setting the referenced stored print items.
    /// </summary>
    [Obsolete("Stored Print objects are RETIRED.")]
    public sealed class ReferencedStoredPrintSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructor creates element list for use in interface.
        /// </summary>
        public ReferencedStoredPrintSequenceIOD() : base(VrDictionary.Tags.REFERENCED_STORED_PRINT_SEQUENCE) { }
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
        public ReferencedStoredPrintSequenceIOD(Element e) : base(e)
        {
            if (e == null) throw new ArgumentNullException("e");
            // Only an element with this sequence's tag can be wrapped; any other tag throws.
            if (e.Tag != VrDictionary.Tags.REFERENCED_STORED_PRINT_SEQUENCE) throw new ApplicationException("Invalid Element for Referenced Stored Print Sequence");
        }

        #region Referenced Stored Print Sequence Properties
        /// <summary>
        /// Every getter and setter pair here takes the item index, so each stored print item in the
        /// sequence can be reached.
        /// </summary>
        public string RetrieveAETitle(int miIndex)
        {
            return GetString(VrDictionary.Tags.RETRIEVE_AE_TITLE, miIndex);
        }
        public void RetrieveAETitle(string aeTitle, int miIndex)
        {
            // A null title is refused, yet the exception names the parameter "value".
            if (aeTitle == null) throw new ArgumentNullException("value");
            SetString(VrDictionary.Tags.RETRIEVE_AE_TITLE, miIndex, VR.AE, aeTitle);
        }
        public AbstractSyntax ReferencedSOPClassUID(int miIndex)
        {
            return GetASN(VrDictionary.Tags.REFERENCED_SOP_CLASS_UID, miIndex);
        }
        public void ReferencedSOPClassUID(AbstractSyntax asn, int miIndex)
        {
            SetUid(VrDictionary.Tags.REFERENCED_SOP_CLASS_UID, asn, miIndex);
        }
        public Uid ReferencedSOPInstanceUID(int miIndex)
        {
            return GetUid(VrDictionary.Tags.REFERENCED_SOP_INSTANCE_UID, miIndex);
        }
        public void ReferencedSOPInstanceUID(Uid uid, int miIndex)
        {
            SetUid(VrDictionary.Tags.REFERENCED_SOP_INSTANCE_UID, uid, miIndex);
        }
        public Uid StudyInstanceUID(int miIndex)
        {
            return GetUid(VrDictionary.Tags.STUDY_INSTANCE_UID, miIndex);
        }
        public void StudyInstanceUID(Uid uid, int miIndex)
        {
            SetUid(VrDictionary.Tags.STUDY_INSTANCE_UID, uid, miIndex);
        }
        public Uid SeriesInstanceUID(int miIndex)
        {
            return GetUid(VrDictionary.Tags.SERIES_INSTANCE_UID, miIndex);
        }
        public void SeriesInstanceUID(Uid uid, int miIndex)
        {
            SetUid(VrDictionary.Tags.SERIES_INSTANCE_UID, uid, miIndex);
        }
        public string PatientID(int miIndex)
        {
            return GetString(VrDictionary.Tags.PATIENT_ID, miIndex);
        }
        public void PatientID(string pid, int miIndex)
        {
            // A null patient ID is refused, yet the exception names the parameter "value".
            if (pid == null) throw new ArgumentNullException("value");
            SetString(VrDictionary.Tags.PATIENT_ID, miIndex, VR.LO, pid);
        }
        #endregion
    }
}
