/*
 * Wraps a Referenced SOP Sequence element and gives indexed getters and setters for each item's
 * SOP class and instance UIDs, retrieve AE title, and storage media file-set ID and UID. The
 * storage commitment request and result classes create this wrapper on demand over their own
 * sequence element. Every accessor forwards to the SQIOD helpers with the matching tag, so each
 * write lands directly in that shared element.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Storage
{
    public class ReferencedSOPSequenceIOD : SQIOD
    {
        public ReferencedSOPSequenceIOD(Element e) : base(e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            // Only an element tagged ReferencedSopSequence is accepted, and the null check runs
            // after base(e) has already been given the element.
            if (e.Tag != VrDictionary.Tags.ReferencedSopSequence)
            {
                throw new ApplicationException(
                    "Invalid element for referenced sop instance");
            }
        }

        /// <Summary>
        /// Dynamically determine number of sequence items in sequence
        /// </Summary> 
        public int Count
        {
            get
            {
                // The count is read through on each call, so it reflects items added by earlier
                // setters on the same element.
                return BaseElement.SequenceItemCount;
            }
        }

        /*reference sop class items*/

        public AbstractSyntax ReferencedSOPClassUID(int miIndex)
        {
            return GetASN(VrDictionary.Tags.ReferencedSopClassUid, miIndex);
        }

        /// <summary>
        /// Setters here take the value first and the index second, unlike FailedSOPSequenceIOD.
        /// </summary>
        public void ReferencedSOPClassUID(AbstractSyntax asn, int miIndex)
        {
            SetUid(VrDictionary.Tags.ReferencedSopClassUid, asn, miIndex);
        }

        public Uid ReferencedSOPInstanceUID(int miIndex)
        {
            return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid, miIndex);
        }

        public void ReferencedSOPInstanceUID(Uid val, int miIndex)
        {
            SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, val, miIndex);
        }

        /*retrieve ae title items*/
        public string RetrieveAETitle(int miIndex)
        {
            return GetString(VrDictionary.Tags.RetrieveAETitle, miIndex);
        }

        public void RetrieveAETitle(string val, int miIndex)
        {
            if (val == null)
            {
                throw new ArgumentNullException("value");
            }
            // The title is stored with the AE value representation, while the file-set ID below
            // uses SH.
            SetString(VrDictionary.Tags.RetrieveAETitle, miIndex,
                            VR.AE, val);
        }

        /*storage media file set ID items*/
        public void StorageMediaFileSetID(string val, int miIndex)
        {
            if (val == null)
            {
                throw new ArgumentNullException("value");
            }
            SetString(VrDictionary.Tags.StorageMediaFileSetId, miIndex, VR.SH, val);
        }

        public string StorageMediaFileSetID(int miIndex)
        {
            return GetString(VrDictionary.Tags.StorageMediaFileSetId, miIndex);
        }

        /*storage media file SOP class uid items*/
        public void StorageMediaFileSetUID(Uid val, int miIndex)
        {
            SetUid(VrDictionary.Tags.StorageMediaFileSetUid, val, miIndex);
        }

        public Uid StorageMediaFileSetUID(int miIndex)
        {
            return GetUid(VrDictionary.Tags.StorageMediaFileSetUid, miIndex);
        }
    }
}
