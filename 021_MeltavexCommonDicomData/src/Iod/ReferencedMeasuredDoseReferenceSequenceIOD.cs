namespace Meltavex.Common.DicomData.Iod
{
    using System;

    /// <summary>
    /// IOD for Referenced Measured Dose Reference
    /// </summary>
    public sealed class ReferencedMeasuredDoseReferenceSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructs an new Referenced Measured Dose Reference IOD
        /// </summary>
        public ReferencedMeasuredDoseReferenceSequenceIOD()
            : base(VrDictionary.Tags.ReferencedMeasuredDoseReferenceSequence)
        {
        }

        /// <summary>
        /// Constructs a new Referenced Measured Dose Reference IOD using an existing element.
        /// </summary>
        /// <param name="e">An element; this must have the correct tag for this IOD.</param>
        /// <exception cref="ArgumentNullException">e is null</exception>
        public ReferencedMeasuredDoseReferenceSequenceIOD(Element e)
            : base(e)
        {
            // The base constructor has already run with e, so this check only decides whether
            // construction completes; a null or mismatched element still throws.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Only the Referenced Measured Dose Reference Sequence tag is accepted, so another
            // sequence cannot be wrapped by mistake.
            if (e.Tag != VrDictionary.Tags.ReferencedMeasuredDoseReferenceSequence)
            {
                throw new ApplicationException("Invalid element for Referenced_Measured_Dose_Reference_Sequence");
            }
        }

        /// <summary>
        /// Gets or sets a Referenced Dose Reference Number.
        /// </summary>
        /// <exception cref="ArgumentNullException">If Set() is called with value being null.</exception>
        public string ReferencedDoseReferenceNumber
        {
            get
            {
                return (GetString(VrDictionary.Tags.ReferencedDoseReferenceNumber));
            }

            set
            {
                // Null is rejected here instead of being written as an empty value.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Stored as IS, an integer string, so the caller's text is written unchanged and
                // must already be a valid integer.
                SetString(VrDictionary.Tags.ReferencedDoseReferenceNumber, VR.IS, value);
            }
        }

        /// <summary>
        /// Gets or sets a Referenced Measured Dose Reference Number.
        /// </summary>
        /// <exception cref="ArgumentNullException">If Set() is called with value being null.</exception>
        public string ReferencedMeasuredDoseReferenceNumber
        {
            get
            {
                return (GetString(VrDictionary.Tags.ReferencedMeasuredDoseReferenceNumber));
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Also IS; this number is paired with the Referenced Dose Reference Number above.
                SetString(VrDictionary.Tags.ReferencedMeasuredDoseReferenceNumber, VR.IS, value);
            }
        }

        /// <summary>
        /// Gets or sets the Measured Dose Value.
        /// </summary>
        /// <exception cref="ArgumentNullException">If Set() is called with value being null.</exception>
        public string MeasuredDoseValue
        {
            get
            {
                return (GetString(VrDictionary.Tags.MeasuredDoseValue));
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Stored as DS, a decimal string, so the dose keeps the caller's exact text
                // instead of a parsed number.
                SetString(VrDictionary.Tags.MeasuredDoseValue, VR.DS, value);
            }
        }
    }
}
