namespace Meltavex.Common.DicomData.Iod
{
    public class PSReferencedSeriesIOD : IODLegacy
    {
        public PSReferencedSeriesIOD()
            : base()
        {
        }

        public PSReferencedSeriesIOD(ElementList list)
            : base(list)
        {
        }

        /// <summary>
        /// StorageCommitmentIOD will verify that this reference is included along with a transfer syntax.
        /// </summary>
        public Uid SeriesInstanceUID
        {
            get { return GetUid(VrDictionary.Tags.SeriesInstanceUid); }
            set { SetUid(VrDictionary.Tags.SeriesInstanceUid, value); }
        }

        /// <summary>
        /// StorageCommitmentIOD requests commitment on 0+ images within either a ReferencedSeriesSequence or ReferencedImageSequence.
        /// If none are referenced, all images of a study are expected for commitment.
        /// </summary>
        public SequenceIOD<ImageSOPInstanceReferenceMacroIOD> ReferencedImageSequence
        {
            // Reading this creates an empty SQ element if none exists. A plain read therefore adds
            // the attribute to the dataset.
            get
            {
                if (!Exists(VrDictionary.Tags.ReferencedImageSequence))
                    BaseElementList.Add(new Element(VrDictionary.Tags.ReferencedImageSequence, VR.SQ));

                // The wrapper is built fresh on every call and is not owned. Disposing it leaves
                // the underlying element alive.
                return new SequenceIOD<ImageSOPInstanceReferenceMacroIOD>(BaseElementList.Get(VrDictionary.Tags.ReferencedImageSequence));
            }
        }
    }
}
