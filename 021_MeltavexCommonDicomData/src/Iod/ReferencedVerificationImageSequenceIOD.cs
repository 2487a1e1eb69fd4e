namespace Meltavex.Common.DicomData.Iod
{
    using System;

    /// <summary>
    /// IOD for Referenced_Verification_Image_Sequence
    /// </summary>
    public sealed class ReferencedVerificationImageSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructs a new Referenced Verification Image IOD
        /// </summary>
        public ReferencedVerificationImageSequenceIOD()
            : base(VrDictionary.Tags.ReferencedVerificationImageSequence)
        {
        }

        /// <summary>
        /// Constructs a new Referenced Verification Image IOD using an existing element.
        /// </summary>
        /// <param name="e">An element with the correct tag</param>
        public ReferencedVerificationImageSequenceIOD(Element e)
            : base(e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Only the Referenced Verification Image Sequence tag is accepted.
            if (e.Tag != VrDictionary.Tags.ReferencedVerificationImageSequence)
            {
                throw new ApplicationException("Invalid element for Referenced_Verification_Image_Sequence");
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
                SetUid(VrDictionary.Tags.ReferencedSopClassUid, value, 0);
            }
        }

        /// <summary>
        /// Gets or sets the Referenced SOP Instance UID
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
        /// Gets or sets the Start Meterset
        /// </summary>
        /// <exception cref="System.ArgumentNullException">if Set called with null value</exception>
        public string StartMeterset
        {
            get
            {
                return GetString(VrDictionary.Tags.StartMeterset);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // DS keeps the meterset as the caller's decimal text.
                SetString(VrDictionary.Tags.StartMeterset, VR.DS, value);
            }
        }

        /// <summary>
        /// Gets or sets the End Meterset
        /// </summary>
        /// <exception cref="System.ArgumentNullException">if Set called with null value</exception>
        public string EndMeterset
        {
            get
            {
                return GetString(VrDictionary.Tags.EndMeterset);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Start and End are written separately; nothing here checks their order.
                SetString(VrDictionary.Tags.EndMeterset, VR.DS, value);
            }
        }
    }
}
