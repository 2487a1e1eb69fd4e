namespace Meltavex.Common.DicomData.Iod
{
    using System;

    /// <summary>
    /// IOD for referenced RT plan
    /// </summary>
    public sealed class ReferencedRTPlanSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructs a new Referenced RT Plan IOD
        /// </summary>
        public ReferencedRTPlanSequenceIOD()
            : base(VrDictionary.Tags.ReferencedRTPlanSequence)
        {
        }

        /// <summary>
        /// Constructs a new Referenced RT Plan IOD using an existing element.
        /// </summary>
        /// <param name="e">the element; it must have the correct tag.</param>
        public ReferencedRTPlanSequenceIOD(Element e)
            : base(e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Only the Referenced RT Plan Sequence tag is accepted.
            if (e.Tag != VrDictionary.Tags.ReferencedRTPlanSequence)
            {
                throw new ApplicationException("Invalid Element for Referenced_RT_Plan_Sequence");
            }
        }

        /// <summary>
        /// Gets or sets a referenced SOP class UID.
        /// </summary>
        public AbstractSyntax ReferencedSOPClassUID
        {
            get
            {
                // Index 0 reads the first value only.
                return GetASN(VrDictionary.Tags.ReferencedSopClassUid, 0);
            }

            set
            {
                SetUid(VrDictionary.Tags.ReferencedSopClassUid, value, 0);
            }
        }

        /// <summary>
        /// Gets or sets a referenced SOP instance UID.
        /// </summary>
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
        /// Gets or sets a referenced fraction group.
        /// </summary>
        public ReferencedFractionGroupSequenceIOD ReferencedFractionGroupSequence
        {
            get
            {
                // The first read inserts an empty fraction group sequence, so a getter alone can
                // add an element.
                if (!e.Exists(VrDictionary.Tags.ReferencedFractionGroupSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ReferencedFractionGroupSequence, VR.SQ));
                }

                // The nested wrapper edits this same element in place.
                return (new ReferencedFractionGroupSequenceIOD(
                         e.GetSequenceElement(VrDictionary.Tags.ReferencedFractionGroupSequence)));
            }
        }
    }
}
