/*
 * Builds or wraps the element list of a storage commitment result. It carries the transaction UID,
 * the retrieve AE title, the storage media file-set ID and UID, and two sequences: a referenced
 * SOP sequence and a failed SOP sequence whose items also carry a failure reason. The sequence
 * properties create their element on first access, so a result can be filled item by item through
 * the wrappers they return.
 */
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Storage
{
    public class StorageCommitmentResultIOD : IODLegacy
    {
        /// <summary>
        /// Constructors
        /// </summary>
        public StorageCommitmentResultIOD()
        {
        }

        public StorageCommitmentResultIOD(ElementList el)
            : base(el)
        {
        }

        /*transaction uid items*/
        public Uid TransactionUID
        {
            get
            {
                return GetUid(VrDictionary.Tags.TransactionUid);
            }
            set
            {
                // The default constructor sets no transaction UID, so a result built that way has
                // none until this setter is called.
                SetUid(VrDictionary.Tags.TransactionUid, value);
            }
        }

        /*retrieve ae title items*/
        public string RetrieveAETitle
        {
            get
            {
                return GetString(VrDictionary.Tags.RetrieveAETitle);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                // The retrieve AE title is stored with the AE value representation, and null is
                // refused.
                SetString(VrDictionary.Tags.RetrieveAETitle, VR.AE, value);
            }
        }

        /*storage media file set ID items*/
        public string StorageMediaFileSetID
        {
            get
            {
                return GetString(VrDictionary.Tags.StorageMediaFileSetId);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.StorageMediaFileSetId, VR.SH, value);
            }
        }

        /*storage media file set uid items*/
        public Uid StorageMediaFileSetUID
        {
            get
            {
                return GetUid(VrDictionary.Tags.StorageMediaFileSetUid);
            }
            set
            {
                SetUid(VrDictionary.Tags.StorageMediaFileSetUid, value);
            }
        }

        /*referenced sop sequence items*/
        public ReferencedSOPSequenceIOD ReferencedSOPSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ReferencedSopSequence))
                {
                    elist.Add(new Element(
                                      VrDictionary.Tags.ReferencedSopSequence,VR.SQ));
                }
                return new ReferencedSOPSequenceIOD(elist.Get(
                                  VrDictionary.Tags.ReferencedSopSequence));
            }
        }

        /*failed sop sequence items*/
        public FailedSOPSequenceIOD FailedSOPSequence
        {
            get
            {
                // This uses the same lazy creation as the referenced sequence: the SQ element is
                // added on first read. The FailedSOPSequenceIOD constructor's tag check then
                // passes because the element was created with that tag.
                if (!elist.Exists(VrDictionary.Tags.FailedSopSequence))
                {
                    elist.Add(new Element(
                                      VrDictionary.Tags.FailedSopSequence,VR.SQ));
                }
                return new FailedSOPSequenceIOD(elist.Get(
                                  VrDictionary.Tags.FailedSopSequence));
            }
        }
    }
}
