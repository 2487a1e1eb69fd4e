namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// The Related Series Sequence adds additional internal sequence tags
    /// </summary>
    public sealed class RelatedSeriesSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructs a Related Series Sequence
        /// </summary>
        /// <param name="tag">The sequence tag</param>
        public RelatedSeriesSequenceIOD(VrDictionary.Tags tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Constructs a Related Series Sequence using an existing element
        /// </summary>
        /// <param name="e">The sequence element</param>
        public RelatedSeriesSequenceIOD(Element e)
            : base(e)
        {
        }

        /// <summary>
        /// Gets or sets The Study Instance UID
        /// </summary>
        public Uid StudyInstanceUID
        {
            get
            {
                // Reads index 0 only.
                return GetUid(VrDictionary.Tags.StudyInstanceUid, 0);
            }

            set
            {
                SetUid(VrDictionary.Tags.StudyInstanceUid, value, 0);
            }
        }

        /// <summary>
        /// Gets or sets The Series Instance UID
        /// </summary>
        public Uid SeriesInstanceUID
        {
            get
            {
                return GetUid(VrDictionary.Tags.SeriesInstanceUid, 0);
            }

            set
            {
                // Study and series UIDs are written separately; nothing here links them.
                SetUid(VrDictionary.Tags.SeriesInstanceUid, value, 0);
            }
        }

        /// <summary>
        /// Gets or sets The Purpose Of Reference Code Sequence
        /// </summary>
        public CodeSequenceMacroIOD PurposeOfReferenceCodeSequence
        {
            get
            {
                // Reading adds an empty purpose code sequence when it is missing.
                if (!e.Exists(VrDictionary.Tags.PurposeOfReferenceCodeSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.PurposeOfReferenceCodeSequence, VR.SQ));
                }

                return (new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.PurposeOfReferenceCodeSequence)));
            }
        }
    }
}
