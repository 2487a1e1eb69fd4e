namespace Meltavex.Common.DicomData.Iod
{
    using System;

    /// <summary>
    ///     Content Sequence
    /// </summary>
    [Serializable]
    public sealed class ContentSequenceIOD : SQIOD
    {
        /// <summary>
        /// The minimal elements you're going to need to create this object
        /// </summary>
        public ContentSequenceIOD()
            : base(VrDictionary.Tags.ContentSequence)
        {
        }

        /// <summary>
        ///     Creates the sequence from an existing Content Sequence element
        /// </summary>
        public ContentSequenceIOD(Element e)
            : base(e)
        {
            // The base constructor has already run with e before this null test.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Only an element with the Content Sequence tag is accepted.
            if (e.Tag != VrDictionary.Tags.ContentSequence)
            {
                throw new ApplicationException("Invalid Element for Content_Sequence");
            }
        }

        /// <summary>
        /// The type of relationship with the referenced content item
        /// </summary>
        public string RelationshipType
        {
            get
            {
                return GetString(VrDictionary.Tags.RelationshipType);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Written as CS, a code string.
                SetString(VrDictionary.Tags.RelationshipType, VR.CS, value);
            }
        }

        /// <summary>
        ///     The ReferencedContentItemIdentifier value;
        /// </summary>
        public LongList ReferencedContentItemIdentifier
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.ReferencedContentItemIdentifier))
                {
                    // Created as UL, unsigned 32-bit, on first read; each value is one level in
                    // the path to the referenced item.
                    e.Add(new Element(VrDictionary.Tags.ReferencedContentItemIdentifier, VR.UL));
                }

                return new LongList(e.GetSequenceElement(VrDictionary.Tags.ReferencedContentItemIdentifier));
            }
        }
    }
}
