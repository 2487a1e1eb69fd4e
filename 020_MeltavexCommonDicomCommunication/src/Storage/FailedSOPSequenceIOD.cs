/*
 * Wraps a Failed SOP Sequence element so callers can read and write three values for each item
 * index: the referenced SOP class UID, the referenced SOP instance UID and the failure reason. All
 * storage is done through the inherited SQIOD get and set helpers.
 */
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;


namespace Meltavex.Common.DicomCommunications.Storage
{
    public class FailedSOPSequenceIOD : SQIOD
    {
        public FailedSOPSequenceIOD()
            : base(VrDictionary.Tags.FailedSopSequence)
        {
        }

        public FailedSOPSequenceIOD(Element e)
            : base(e)
        {
            // These checks run only after base(e) has already received the element, and a wrong
            // tag raises ApplicationException rather than an argument exception.
            if (e == null)
            {
                throw new System.ArgumentNullException("e");
            }
            if (e.Tag != VrDictionary.Tags.FailedSopSequence)
            {
                throw new System.ApplicationException("Invalid element for failed sop sequence");
            }
        }

        public int Count
        {
            get { return e.SequenceItemCount; }
        }

        /*referenced sop class uid items*/
        public AbstractSyntax ReferencedSOPClassUID(int miIndex)
        {
            return GetASN(VrDictionary.Tags.ReferencedSopClassUid, miIndex);
        }

        /// <summary>
        /// Setters here take the item index first and the value second, the opposite order from
        /// ReferencedSOPSequenceIOD.
        /// </summary>
        public void ReferencedSOPClassUID(int miIndex, AbstractSyntax asn)
        {
            SetUid(VrDictionary.Tags.ReferencedSopClassUid, asn, miIndex);
        }

        public Uid ReferencedSOPInstanceUID(int miIndex)
        {
            return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid, miIndex);
        }

        public void ReferencedSOPInstanceUID(int miIndex, Uid uid)
        {
            SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, uid, miIndex);
        }

        /*failure reason items*/
        public int FailureReason(int miIndex)
        {
            return GetUShort(VrDictionary.Tags.FailureReason, miIndex);
        }

        public void FailureReason(int miIndex, int reason)
        {
            // The int reason is handed to SetUShort, so the element is written as an unsigned
            // short.
            SetUShort(VrDictionary.Tags.FailureReason, miIndex, reason);
        }
    }
}
