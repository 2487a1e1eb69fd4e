/*
 * Builds or wraps the element list of a storage commitment request: a transaction UID, an optional
 * storage media file-set ID and UID, and the referenced SOP sequence that lists the instances to
 * commit.
 */
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Storage
{
    public class StorageCommitmentRequestIOD : IODLegacy
    {
        /// <summary>
        /// Constructors
        /// </summary>
        public StorageCommitmentRequestIOD()
        {
            // A new request gets a generated transaction UID, whereas the ElementList constructor
            // keeps whatever the list already holds.
            TransactionUID = Uid.Generate(114368UL);
        }

        public StorageCommitmentRequestIOD(Uid transactionUID)
        {
            TransactionUID = transactionUID;
        }

        public StorageCommitmentRequestIOD(ElementList iod)
            : base(iod)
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
                SetUid(VrDictionary.Tags.TransactionUid, value);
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
                // Null is refused here, though the UID setters pass their value straight through.
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.StorageMediaFileSetId,
                                VR.SH, value);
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
                // Reading this property adds an empty SQ element when none exists, so even a read
                // changes the list. Each call returns a new wrapper over the same element, so
                // items written through one wrapper are seen by the next.
                if (!elist.Exists(VrDictionary.Tags.ReferencedSopSequence))
                {
                    elist.Add(new Element( VrDictionary.Tags.ReferencedSopSequence,VR.SQ));
                }
                return new ReferencedSOPSequenceIOD(
                    elist.Get(VrDictionary.Tags.ReferencedSopSequence));
            }
        }
    }
}
