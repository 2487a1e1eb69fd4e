/*
 * Exposes the items of a Referenced Stored Print sequence through paired get and set methods, one
 * pair per attribute. Each method takes miIndex and passes it unchanged to the base-class
 * accessors. The wrapping constructor rejects a null element and any element whose tag is not the
 * Referenced Stored Print Sequence tag. The class is marked Obsolete, so callers get a compiler
 * warning.
 */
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
        public ReferencedStoredPrintSequenceIOD() : base(VrDictionary.Tags.ReferencedStoredPrintSequence) { }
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
            // base(e) has already run when these checks execute, so the element reaches the base
            // constructor before it is validated here.
            if (e == null) throw new ArgumentNullException("e");
            if (e.Tag != VrDictionary.Tags.ReferencedStoredPrintSequence) throw new ApplicationException("Invalid Element for Referenced Stored Print Sequence");
        }

        #region Referenced Stored Print Sequence Properties
        public string RetrieveAETitle(int miIndex)
        {
            return GetString(VrDictionary.Tags.RetrieveAETitle, miIndex);
        }
        /// <summary>
        /// Writes the title with VR AE. The SetString overload used here takes miIndex before the
        /// VR, which differs from the getter's argument order of tag then miIndex.
        /// </summary>
        public void RetrieveAETitle(string aeTitle, int miIndex)
        {
            if (aeTitle == null) throw new ArgumentNullException("value");
            SetString(VrDictionary.Tags.RetrieveAETitle, miIndex, VR.AE, aeTitle);
        }
        public AbstractSyntax ReferencedSOPClassUID(int miIndex)
        {
            return GetASN(VrDictionary.Tags.ReferencedSopClassUid, miIndex);
        }
        /// <summary>
        /// The AbstractSyntax is written through SetUid, and this method does no null check, so how
        /// null is handled is left to SetUid.
        /// </summary>
        public void ReferencedSOPClassUID(AbstractSyntax asn, int miIndex)
        {
            SetUid(VrDictionary.Tags.ReferencedSopClassUid, asn, miIndex);
        }
        public Uid ReferencedSOPInstanceUID(int miIndex)
        {
            return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid, miIndex);
        }
        public void ReferencedSOPInstanceUID(Uid uid, int miIndex)
        {
            SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, uid, miIndex);
        }
        public Uid StudyInstanceUID(int miIndex)
        {
            return GetUid(VrDictionary.Tags.StudyInstanceUid, miIndex);
        }
        public void StudyInstanceUID(Uid uid, int miIndex)
        {
            SetUid(VrDictionary.Tags.StudyInstanceUid, uid, miIndex);
        }
        public Uid SeriesInstanceUID(int miIndex)
        {
            return GetUid(VrDictionary.Tags.SeriesInstanceUid, miIndex);
        }
        public void SeriesInstanceUID(Uid uid, int miIndex)
        {
            SetUid(VrDictionary.Tags.SeriesInstanceUid, uid, miIndex);
        }
        public string PatientID(int miIndex)
        {
            return GetString(VrDictionary.Tags.PatientId, miIndex);
        }
        /// <summary>
        /// Patient ID is stored with VR LO, while the retrieve AE title uses VR AE. Null strings
        /// are rejected before writing, which the UID setters do not do.
        /// </summary>
        public void PatientID(string pid, int miIndex)
        {
            if (pid == null) throw new ArgumentNullException("value");
            SetString(VrDictionary.Tags.PatientId, miIndex, VR.LO, pid);
        }
        #endregion
    }
}
