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
                return GetUid(VrDictionary.Tags.TransactionUID);
            }
            set
            {
                SetUid(VrDictionary.Tags.TransactionUID, value);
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
                SetString(VrDictionary.Tags.RetrieveAETitle, VR.AE, value);
            }
        }

        /*storage media file set ID items*/
        public string StorageMediaFileSetID
        {
            get
            {
                return GetString(VrDictionary.Tags.StorageMediaFileSetID);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.StorageMediaFileSetID, VR.SH, value);
            }
        }

        /*storage media file set uid items*/
        public Uid StorageMediaFileSetUID
        {
            get
            {
                return GetUid(VrDictionary.Tags.StorageMediaFileSetUID);
            }
            set
            {
                SetUid(VrDictionary.Tags.StorageMediaFileSetUID, value);
            }
        }

        /*referenced sop sequence items*/
        public ReferencedSOPSequenceIOD ReferencedSOPSequence
        {
            get
            {
                // As in the request IOD, reading this property inserts an empty sequence if it is
                // missing. This means an empty referenced sequence appears even when every object
                // failed.
                if (!elist.Exists(VrDictionary.Tags.ReferencedSOPSequence))
                {
                    elist.Add(new Element(
                                      VrDictionary.Tags.ReferencedSOPSequence,VR.SQ));
                }
                return new ReferencedSOPSequenceIOD(elist.Get(
                                  VrDictionary.Tags.ReferencedSOPSequence));
            }
        }

        /*failed sop sequence items*/
        public FailedSOPSequenceIOD FailedSOPSequence
        {
            get
            {
                // Reading this property always leaves a FailedSOPSequence element, possibly empty,
                // so check Count instead of checking whether the element exists.
                if (!elist.Exists(VrDictionary.Tags.FailedSOPSequence))
                {
                    elist.Add(new Element(
                                      VrDictionary.Tags.FailedSOPSequence,VR.SQ));
                }
                return new FailedSOPSequenceIOD(elist.Get(
                                  VrDictionary.Tags.FailedSOPSequence));
            }
        }
    }
}
