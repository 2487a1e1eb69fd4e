namespace Meltavex.Common.DicomData.Iod
{
    using System;

    /// <summary>
    /// IOD for referenced reference image
    /// </summary>
    public sealed class ReferencedReferenceImageSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructs a new Referenced Reference Image IOD.
        /// </summary>
        public ReferencedReferenceImageSequenceIOD()
            : base(VrDictionary.Tags.ReferencedReferenceImageSequence)
        {
        }

        /// <summary>
        /// Constructs a new Refernced Reference Image IOD using an existing element.
        /// </summary>
        /// <param name="e">the element; it must have the correct tag.</param>
        public ReferencedReferenceImageSequenceIOD(Element e)
            : base(e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Only the Referenced Reference Image Sequence tag is accepted.
            if (e.Tag != VrDictionary.Tags.ReferencedReferenceImageSequence)
            {
                throw new ApplicationException("Invalid Element for Referenced_Reference_Image_Sequence");
            }
        }

        /// <summary>
        /// Gets or sets the Referenced SOP Class UID
        /// </summary>
        public AbstractSyntax ReferencedSOPClassUID
        {
            get
            {
                // Index 0 is the single UID this property handles.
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
        /// Gets or sets the Reference Image Number
        /// </summary>
        /// <exception cref="ArgumentNullException">if Set is called with null</exception>
        public string ReferenceImageNumber
        {
            get
            {
                return GetString(VrDictionary.Tags.ReferenceImageNumber);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // IS keeps the image number as text; callers must pass an integer string.
                SetString(VrDictionary.Tags.ReferenceImageNumber, VR.IS, value);
            }
        }

        /// <summary>
        /// Gets or sets the Start Cumulative Metersetting Weight
        /// </summary>
        public decimal StartCumulativeMetersetWeight
        {
            get
            {
                // The weight is read as a decimal, unlike the string-typed meterset fields
                // elsewhere.
                return GetDecimal(VrDictionary.Tags.StartCumulativeMetersetWeight);
            }

            set
            {
                // Start and End weights are stored separately; nothing here keeps Start at or
                // below End.
                SetDecimal(VrDictionary.Tags.StartCumulativeMetersetWeight, value);
            }
        }

        /// <summary>
        /// Gets or sets the End Cumulative Metersetting Weight
        /// </summary>
        public decimal EndCumulativeMetersetWeight
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.EndCumulativeMetersetWeight);
            }

            set
            {
                SetDecimal(VrDictionary.Tags.EndCumulativeMetersetWeight, value);
            }
        }
    }
}
