namespace Meltavex.Common.DicomData.Iod { 
    using System;

    /// <summary>
    /// <para>PS3.3 2007 - Section C.17.8</para>
    /// <para>Acquisition_Context_Sequence</para>
    /// </summary>
    /// <remarks>
    /// This Sequence provides context for the conditions of acquisition under which measurements occurred.
    /// </remarks>
    public sealed class AcquisitionContextSequenceIOD
        : SQIOD {

        /// <summary>
        /// Instantiate a new Acquisition_Context_Sequence
        /// </summary>
        public AcquisitionContextSequenceIOD()
            : base(VrDictionary.Tags.AcquisitionContextSequence) {
            // no-op
        }

        /// <summary>
        /// Wrap an existing Acquisition_Context_Sequence element
        /// </summary>
        public AcquisitionContextSequenceIOD(Element e)
            : base(e) {
            // The base constructor has already run with this element before the null check here,
            // so the base must tolerate a null element for this ArgumentNullException to be
            // reached.
            if (e == null) {
                throw new ArgumentNullException("e");
            }

            // Only an Acquisition Context Sequence element is accepted; wrapping any other tag
            // would make every property read and write attributes under the wrong sequence.
            if (e.Tag != VrDictionary.Tags.AcquisitionContextSequence) {
                throw new ApplicationException("Invalid Element for ACQUISITION_CONTEXT_SEQUENCE");
            }
        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.8.1</para>
        /// <para>(0040,A0A0) Enumerated Value indicating the value type of a content item</para>
        /// </summary>
        public string ValueType {
            get {
                return GetString(VrDictionary.Tags.ValueTypes);
            }
            set
            {
                // A null value is rejected rather than stored; to record an empty value, pass an
                // empty string.
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.ValueTypes, VR.CS, value);
            }
        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.8.2</para>
        /// <para>(0040,04032) Code describing the concept represented by this content item</para>
        /// </summary>
        public CodeSequenceMacroIOD ConceptNameCodeSequence {
            get {
                // Reading this property is not free of side effects: when the sequence is absent
                // an empty SQ element is added, so merely inspecting it changes the data set that
                // gets written out.
                if (!e.Exists(VrDictionary.Tags.ConceptNameCodeSequence)) {
                    e.Add(new Element(VrDictionary.Tags.ConceptNameCodeSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.ConceptNameCodeSequence));
            }
        }

        /// <summary>
        /// <para>(0008,6020) Frame numbers in a multiframe image to which a content item applies</para>
        /// </summary>
        public IntegerList ReferencedFrameNumbers {
            get {
                // The frame number list is created on first access with VR US, so reading it on an
                // item without frames adds an empty element.
                if (!e.Exists(VrDictionary.Tags.ReferencedFrameNumbers)) {
                    e.Add(new Element(VrDictionary.Tags.ReferencedFrameNumbers, VR.US));
                }
                return new IntegerList(e.GetSequenceElement(VrDictionary.Tags.ReferencedFrameNumbers));
            }
        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.8.3</para>
        /// <para>(0040,A30A) Numeric value of the measurement</para>
        /// </summary>
        public DecimalList NumericValue {
            get {
                // The numeric value list is created on first access as a DS element; callers that
                // only want to test for presence must check the element list directly instead.
                if (!e.Exists(VrDictionary.Tags.NumericValue)) {
                    e.Add(new Element(VrDictionary.Tags.NumericValue, VR.DS));
                }
                return new DecimalList(e.GetSequenceElement(VrDictionary.Tags.NumericValue));
            }
        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.8.4</para>
        /// <para>(0040,08EA) Units of numeric value</para>
        /// </summary>
        public CodeSequenceMacroIOD MeasurementUnitsCodeSequence {
            get {
                // Like the other sequence getters, this adds an empty units sequence when none
                // exists, so an item read once will carry the sequence from then on.
                if (!e.Exists(VrDictionary.Tags.MeasurementUnitsCodeSequence)) {
                    e.Add(new Element(VrDictionary.Tags.MeasurementUnitsCodeSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MeasurementUnitsCodeSequence));
            }
        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.8.5</para>
        /// <para>(0008,0022) Conceptual Date</para>
        /// </summary>
        public DateTime Date {
            get {
                return GetDate(VrDictionary.Tags.Date);
            }
            set {
                SetDate(VrDictionary.Tags.Date, value);
            }
        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.8.6</para>
        /// <para>(0008,0032) Conceptual Time</para>
        /// </summary>
        public DateTime Time {
            get {
                return GetTime(VrDictionary.Tags.Time);
            }
            set {
                SetTime(VrDictionary.Tags.Time, value);
            }
        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.8.7</para>
        /// <para>Person Name</para>
        /// </summary>
        public PersonName PersonName {
            get {
                return GetPersonName(VrDictionary.Tags.PersonName);
            }
            set {
                // Only the FullName of the person name is written, as a single PN string; any
                // other parts held by the PersonName object are not stored separately.
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.PersonName, VR.PN, value.FullName);
            }
        }

        /// <summary>
        /// <para>(0040,A160) Text Value</para>
        /// </summary>
        public string TextValue {
            get {
                return GetString(VrDictionary.Tags.TextValue);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                // Text Value is stored as UT, so the value is not limited to the short-text
                // lengths of ST or LO.
                SetString(VrDictionary.Tags.TextValue, VR.UT, value);
            }
        }

        /// <summary>
        /// <para>(0008,35D3) Code describing the concept represented by this content item</para>
        /// </summary>
        public CodeSequenceMacroIOD ConceptCodeSequence {
            get {
                // The concept code sequence is created empty on first read, so reading it always
                // yields a wrapper and never null.
                if (!e.Exists(VrDictionary.Tags.ConceptCodeSequence)) {
                    e.Add(new Element(VrDictionary.Tags.ConceptCodeSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.ConceptCodeSequence));
            }
        }

        /// <summary>
        /// <para>(0070,0296) Description of the acquisition context</para>
        /// </summary>
        public string AcquisitionContextDescription {
            get {
                return GetString(VrDictionary.Tags.AcquisitionContextDescription);
            }
            set {
                // Null is rejected; the description is stored as ST.
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.AcquisitionContextDescription, VR.ST, value);
            }
        }
    }
}
