namespace Meltavex.Common.DicomData.Iod
{
    using System;

    /// <summary>
    /// IOD for referenced setup image
    /// </summary>
    public sealed class ReferencedSetupImageSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructs a new Referenced Setup Image IOD
        /// </summary>
        public ReferencedSetupImageSequenceIOD()
            : base(VrDictionary.Tags.ReferencedSetupImageSequence)
        {
        }

        /// <summary>
        /// Constructs a new Referenced Setup Image IOD using an existing element.
        /// </summary>
        /// <param name="e">An element with correct tag</param>
        public ReferencedSetupImageSequenceIOD(Element e)
            : base(e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Only the Referenced Setup Image Sequence tag is accepted.
            if (e.Tag != VrDictionary.Tags.ReferencedSetupImageSequence)
            {
                throw new ApplicationException("Invalid Element for Referenced_Setup_Image_Sequence");
            }
        }

        /// <summary>
        /// Gets or sets the Setup Image Comment
        /// </summary>
        /// <exception cref="ArgumentNullException">If null passed in to Set</exception>
        public string SetupImageComment
        {
            get
            {
                return GetString(VrDictionary.Tags.SetupImageComment);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // ST holds short free text; null is refused above and not stored as empty.
                SetString(VrDictionary.Tags.SetupImageComment, VR.ST, value);
            }
        }

        /// <summary>
        /// Gets or sets the Referenced SOP Class UID.
        /// </summary>
        public AbstractSyntax ReferencedSOPClassUID
        {
            get
            {
                return GetASN(VrDictionary.Tags.ReferencedSopClassUid, 0);
            }

            set
            {
                SetUid(VrDictionary.Tags.ReferencedSopClassUid, value, 0);
            }
        }

        /// <summary>
        /// Gets or sets the Referenced SOP Instance UID
        /// </summary>
        /// <exception cref="System.ArgumentNullException">if Set is called with null value</exception>
        public Uid ReferencedSOPInstanceUID
        {
            get
            {
                return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid, 0);
            }

            set
            {
                SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value, 0);
            }
        }

        /// <summary>
        /// Gets or sets the reference frame numbers
        /// </summary>
        public IntegerList ReferencedFrameNumbers
        {
            get
            {
                // Reading the frame numbers adds an empty US element when none is present.
                if (!e.Exists(VrDictionary.Tags.ReferencedFrameNumbers))
                {
                    e.Add(new Element(VrDictionary.Tags.ReferencedFrameNumbers, VR.US));
                }

                // The list wraps this element directly, so entries added through it are stored
                // here.
                return (new IntegerList(e.GetSequenceElement(VrDictionary.Tags.ReferencedFrameNumbers)));
            }
        }

        /// <summary>
        /// Gets or sets a referenced segment number
        /// </summary>
        public IntegerList ReferencedSegmentNumber
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.ReferencedSegmentNumber))
                {
                    // Also US, and also created on first read even when no segments are set.
                    e.Add(new Element(VrDictionary.Tags.ReferencedSegmentNumber, VR.US));
                }

                return (new IntegerList(e.GetSequenceElement(VrDictionary.Tags.ReferencedSegmentNumber)));
            }
        }
    }
}
