/*
 * Wraps one waveform annotation item over an element list. An item can carry free text, coded
 * concepts, numeric values with units, a group number, and a reference into the waveform by
 * channel, sample position, time offset or date-time. String and number fields use the getters and
 * setters of the base class. Every list and sequence property adds an empty element of the
 * matching VR when its tag is absent and then wraps it, so reading those properties changes the
 * list, while the Has properties only look.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class WaveformAnnotationSequenceItemIOD : IODLegacy
    {
        public WaveformAnnotationSequenceItemIOD() { }
        public WaveformAnnotationSequenceItemIOD(ElementList elist) : base(elist) { }

        public bool HasUnformattedTextValue { get { return BaseElementList.Exists(VrDictionary.Tags.UnformattedTextValue); } }
        /// <summary>
        /// Free text is written as VR ST, a short text field.
        /// </summary>
        public string UnformattedTextValue
        {
            get
            {
                return GetString(VrDictionary.Tags.UnformattedTextValue);
            }
            set
            {
                SetString(VrDictionary.Tags.UnformattedTextValue, VR.ST, value);
            }
        }

        public bool HasConceptNameCodeSequence { get { return BaseElementList.Exists(VrDictionary.Tags.ConceptNameCodeSequence); } }
        /// <summary>
        /// The concept name is wrapped as a ConceptNameCodeSequenceIOD, which also gives access to
        /// the nested modifier codes.
        /// </summary>
        public ConceptNameCodeSequenceIOD ConceptNameCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ConceptNameCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ConceptNameCodeSequence, VR.SQ));
                }

                return new ConceptNameCodeSequenceIOD(elist.Get(VrDictionary.Tags.ConceptNameCodeSequence));
            }
        }

        public bool HasConceptCodeSequence { get { return BaseElementList.Exists(VrDictionary.Tags.ConceptCodeSequence); } }
        /// <summary>
        /// The concept code uses ConceptCodeSequenceIOD and is created the same way as the concept
        /// name.
        /// </summary>
        public ConceptCodeSequenceIOD ConceptCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ConceptCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ConceptCodeSequence, VR.SQ));
                }

                return new ConceptCodeSequenceIOD(elist.Get(VrDictionary.Tags.ConceptCodeSequence));
            }
        }

        public bool HasNumericValue { get { return BaseElementList.Exists(VrDictionary.Tags.NumericValue); } }
        /// <summary>
        /// Numeric values are multi-valued decimal strings (VR DS), returned as a DecimalList over
        /// the element.
        /// </summary>
        public DecimalList NumericValue
        {
            get
            {
                // This uses the Has property for the presence test, then adds a DS element so that
                // the DecimalList always wraps a real element.
                if (!HasNumericValue)
                {
                    elist.Add(new Element(VrDictionary.Tags.NumericValue, VR.DS));
                }

                return new DecimalList(elist.Get(VrDictionary.Tags.NumericValue));
            }
        }

        public bool HasMeasurementUnitsCodeSequence { get { return BaseElementList.Exists(VrDictionary.Tags.MeasurementUnitsCodeSequence); } }
        /// <summary>
        /// Units for the numeric values come as a code sequence.
        /// </summary>
        public CodeSequenceMacroIOD MeasurementUnitsCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.MeasurementUnitsCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.MeasurementUnitsCodeSequence, VR.SQ));
                }

                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.MeasurementUnitsCodeSequence));
            }
        }

        public bool HasReferencedWaveformChannels { get { return BaseElementList.Exists(VrDictionary.Tags.ReferencedWaveformChannels); } }
        /// <summary>
        /// The channels referenced by the annotation are stored as VR US and read through an
        /// IntegerList.
        /// </summary>
        public IntegerList ReferencedWaveformChannels
        {
            get
            {
                if (!HasReferencedWaveformChannels)
                {
                    elist.Add(new Element(VrDictionary.Tags.ReferencedWaveformChannels, VR.US));
                }

                return new IntegerList(elist.Get(VrDictionary.Tags.ReferencedWaveformChannels));
            }
        }

        public bool HasTemporalRangeType { get { return BaseElementList.Exists(VrDictionary.Tags.TemporalRangeType); } }
        /// <summary>
        /// Written as a code string (VR CS). The sample positions, time offsets and date-times
        /// below are the values it qualifies.
        /// </summary>
        public string TemporalRangeType
        {
            get
            {
                return GetString(VrDictionary.Tags.TemporalRangeType);
            }
            set
            {
                SetString(VrDictionary.Tags.TemporalRangeType, VR.CS, value);
            }
        }

        public bool HasReferencedSamplePositions { get { return BaseElementList.Exists(VrDictionary.Tags.ReferencedSamplePositions); } }
        /// <summary>
        /// Sample positions are VR UL values returned as a LongList, so unsigned 32-bit numbers fit
        /// without turning negative.
        /// </summary>
        public LongList ReferencedSamplePositions
        {
            get
            {
                if (!HasReferencedSamplePositions)
                {
                    elist.Add(new Element(VrDictionary.Tags.ReferencedSamplePositions, VR.UL));
                }

                return new LongList(elist.Get(VrDictionary.Tags.ReferencedSamplePositions));
            }
        }

        public bool HasReferencedTimeOffsets { get { return BaseElementList.Exists(VrDictionary.Tags.ReferencedTimeOffsets); } }
        /// <summary>
        /// Time offsets are decimal strings returned as a DecimalList.
        /// </summary>
        public DecimalList ReferencedTimeOffsets
        {
            get
            {
                if (!HasReferencedTimeOffsets)
                {
                    elist.Add(new Element(VrDictionary.Tags.ReferencedTimeOffsets, VR.DS));
                }

                return new DecimalList(elist.Get(VrDictionary.Tags.ReferencedTimeOffsets));
            }
        }

        public bool HasReferencedDateTime { get { return BaseElementList.Exists(VrDictionary.Tags.ReferencedDateTime); } }
        /// <summary>
        /// Date-time references are VR DT and are read through a DateTimeList. This getter checks
        /// elist.Exists directly instead of calling HasReferencedDateTime.
        /// </summary>
        public DateTimeList ReferencedDatetime
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ReferencedDateTime))
                {
                    elist.Add(new Element(VrDictionary.Tags.ReferencedDateTime, VR.DT));
                }

                return new DateTimeList(elist.Get(VrDictionary.Tags.ReferencedDateTime));
            }
        }

        public bool HasAnnotationGroupNumber { get { return BaseElementList.Exists(VrDictionary.Tags.AnnotationGroupNumber); } }
        /// <summary>
        /// The group number is an unsigned 16-bit value exposed as an int, so every value from 0 to
        /// 65535 comes back non-negative.
        /// </summary>
        public int AnnotationGroupNumber
        {
            get
            {
                return GetUShort(VrDictionary.Tags.AnnotationGroupNumber);
            }
            set
            {
                SetUShort(VrDictionary.Tags.AnnotationGroupNumber, value);
            }
        }
    }
}
