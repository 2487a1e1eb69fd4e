namespace Meltavex.Common.DicomData.Iod
{
    using System;

    /// <summary>
    /// IOD for Referenced_Real_World_Value_Mapping_Instance_Sequence
    /// </summary>
    public sealed class ReferencedRealWorldValueMappingInstanceSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructs a new Referenced Real World Value Mapping Instance
        /// </summary>
        public ReferencedRealWorldValueMappingInstanceSequenceIOD()
            : base(VrDictionary.Tags.ReferencedRealWorldValueMappingInstanceSequence)
        {
        }

        /// <summary>
        /// Constructs a new Referenced Real World Value Mapping Instance
        /// </summary>
        /// <param name="e">an element; must have correct tag.</param>
        public ReferencedRealWorldValueMappingInstanceSequenceIOD(Element e)
            : base(e)
        {
            // This check follows the base constructor, which has already received e.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // check tag
            if (e.Tag != VrDictionary.Tags.ReferencedRealWorldValueMappingInstanceSequence)
            {
                // Any element with a different tag is refused, so only this sequence can be
                // wrapped.
                throw new ApplicationException(
                        "Invalid element for Referenced Real World Value Mapping Instance Sequence");
            }
        }

        /// <summary>
        /// Gets or sets the Referenced SOP Class UID.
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
                // Always writes value index 0, so only one UID is held here.
                SetUid(VrDictionary.Tags.ReferencedSopClassUid, value, 0);
            }
        }

        /// <summary>
        /// Gets or sets the Referenced SOP Instance UID.
        /// </summary>
        public Uid ReferencedSOPInstanceUID
        {
            get
            {
                return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid, 0);
            }

            set
            {
                // Writes index 0 only; other indexes are left as they are.
                SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value, 0);
            }
        }
    }
}
