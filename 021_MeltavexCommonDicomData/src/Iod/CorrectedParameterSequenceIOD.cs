using System;

namespace Meltavex.Common.DicomData.Iod
{

    /// <summary>
    /// This class aids in accessing and manipulating elements contained
    /// within the Corrected Parameter Sequence.
    /// </summary>
    public sealed class CorrectedParameterSequenceIOD : SQIOD
    {
        #region constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public CorrectedParameterSequenceIOD()
            : base(VrDictionary.Tags.CorrectedParameterSequence)
        {
        }

        /// <summary>
        /// Constructor that used an Element containing a pre-populated Corrected Parameter Sequence.
        /// </summary>
        /// <param name="e">Element containing prepopulated Corrected Parameter Sequence.</param>
        public CorrectedParameterSequenceIOD(Element e)
            : base(e)
        {
            // base(e) executes before this guard, so a null element reaches the base constructor
            // first.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            // Refuses any element not tagged CorrectedParameterSequence.
            if (e.Tag != VrDictionary.Tags.CorrectedParameterSequence)
            {
                throw new ApplicationException("Invalid element for Corrected_Parameter_Sequence");
            }
        }
        #endregion // constructors


        #region private fields

        #endregion // fields

        #region public properties
        /// <summary>
        /// Pointer to the sequence that holds the corrected parameter.
        /// </summary>
        public VrDictionary.Tags ParameterSequencePointer
        {
            get
            {
                // This property has no setter. Reading it adds an empty AT element when missing,
                // so it always has an element to read.
                if (!e.Exists(VrDictionary.Tags.ParameterSequencePointer))
                {
                    e.Add(new Element(VrDictionary.Tags.ParameterSequencePointer, VR.AT));
                }
                // The stored attribute tag is returned as a VrDictionary.Tags value.
                return GetAttributeTag(VrDictionary.Tags.ParameterSequencePointer);
            }
        }

        /// <summary>
        /// Index of the corrected parameter.
        /// </summary>
        public string ParameterItemIndex
        {
            get
            {
                // The index is returned as IS text, without integer parsing.
                return GetString(VrDictionary.Tags.ParameterItemIndex);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Stored as IS text. The value is not checked to be a whole number.
                SetString(VrDictionary.Tags.ParameterItemIndex, VR.IS, value);
            }
        }

        /// <summary>
        /// For this correction ID (index), this field identifies the tag that has been corrected.
        /// </summary>
        public VrDictionary.Tags ParameterPointer
        {
            get
            {
                // Read-only. The AT element is created on first read, so a plain read adds it to
                // the dataset.
                if (!e.Exists(VrDictionary.Tags.ParameterPointer))
                {
                    e.Add(new Element(VrDictionary.Tags.ParameterPointer, VR.AT));
                }
                return GetAttributeTag(VrDictionary.Tags.ParameterPointer);
            }
        }

        /// <summary>
        /// List of updated values.
        /// </summary>
        public FloatList CorrectionValue
        {
            get
            {
                // A missing FL element is created on read, and the returned list writes through to
                // it.
                if (!e.Exists(VrDictionary.Tags.CorrectionValue))
                {
                    e.Add(new Element(VrDictionary.Tags.CorrectionValue, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(VrDictionary.Tags.CorrectionValue));
            }
        }
        #endregion // properties
    }
}
