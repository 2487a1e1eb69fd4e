/*
 * Wraps one item of a waveform channel definition sequence as typed properties over its element
 * list. Scalar fields pair a Has property, which only checks for the tag, with a getter and setter
 * that go through GetString or SetString and pass the value representation to write (IS, SH, LO,
 * DS and so on). Multi-valued and sequence fields return wrapper objects instead. Their getters
 * add an empty element of the matching VR when the tag is absent, so reading them changes the
 * list. When only presence matters, test with the Has property first.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class ChannelDefinitionSequenceIOD : IODLegacy
    {
        /// <summary>
        /// Creates the wrapper without a supplied list, leaving the choice of list to IODLegacy.
        /// </summary>
        public ChannelDefinitionSequenceIOD() { }
        public ChannelDefinitionSequenceIOD(ElementList elist)
            : base(elist)
        {
        }

        /// <summary>
        /// Every Has property in this class only queries BaseElementList and adds nothing, so Has
        /// properties can be called freely.
        /// </summary>
        public bool HasWaveformChannelNumber { get { return BaseElementList.Exists(VrDictionary.Tags.WaveformChannelNumber); } }
        /// <summary>
        /// The channel number is kept as a string and written with VR IS (integer string), so
        /// callers format the number themselves, for example "3".
        /// </summary>
        public string WaveformChannelNumber
        {
            get
            {
                return GetString(VrDictionary.Tags.WaveformChannelNumber);
            }
            set
            {
                // Only this setter in the class rejects null. The other string setters pass null
                // straight on to SetString, which decides what happens to it.
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                SetString(VrDictionary.Tags.WaveformChannelNumber, VR.IS, value);
            }
        }

        public bool HasChannelLabel { get { return BaseElementList.Exists(VrDictionary.Tags.ChannelLabel); } }
        /// <summary>
        /// Written as VR SH, a short string.
        /// </summary>
        public string ChannelLabel
        {
            get
            {
                return GetString(VrDictionary.Tags.ChannelLabel);
            }
            set
            {
                SetString(VrDictionary.Tags.ChannelLabel, VR.SH, value);
            }
        }

        public bool HasChannelStatus { get { return BaseElementList.Exists(VrDictionary.Tags.ChannelStatus); } }
        /// <summary>
        /// Channel status can hold several values (VR CS), so it is returned as a StringList built
        /// over the element rather than as a single string.
        /// </summary>
        public StringList ChannelStatus
        {
            get
            {
                // Adding the empty CS element before Get means that the first read of a missing
                // status puts an empty element into the list, even if no value is stored in it
                // later.
                if (!HasChannelStatus)
                {
                    elist.Add(new Element(VrDictionary.Tags.ChannelStatus, VR.CS));
                }
                return new StringList(elist.Get(VrDictionary.Tags.ChannelStatus));
            }
        }

        public bool HasChannelSourceSequence { get { return BaseElementList.Exists(VrDictionary.Tags.ChannelSourceSequence); } }
        /// <summary>
        /// The channel source is a code sequence (VR SQ) wrapped in CodeSequenceMacroIOD. The
        /// modifiers getter and the sensitivity-units getter below follow the same create-if-absent
        /// steps.
        /// </summary>
        public CodeSequenceMacroIOD ChannelSourceSequence
        {
            get
            {
                if (!HasChannelSourceSequence)
                {
                    elist.Add(new Element(VrDictionary.Tags.ChannelSourceSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ChannelSourceSequence));
            }
        }

        public bool HasChannelSourceModifiersSequence { get { return BaseElementList.Exists(VrDictionary.Tags.ChannelSourceModifiersSequence); } }
        public CodeSequenceMacroIOD ChannelSourceModifiersSequence
        {
            get
            {
                if (!HasChannelSourceModifiersSequence)
                {
                    elist.Add(new Element(VrDictionary.Tags.ChannelSourceModifiersSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ChannelSourceModifiersSequence));
            }
        }

        public bool HasSourceWaveformSequence { get { return BaseElementList.Exists(VrDictionary.Tags.SourceWaveformSequence); } }
        /// <summary>
        /// Source waveform references are returned through SourceWaveformSequenceIOD, which works
        /// on the sequence element itself rather than on an element list.
        /// </summary>
        public SourceWaveformSequenceIOD SourceWaveformSequence
        {
            get
            {
                if (!HasSourceWaveformSequence)
                {
                    elist.Add(new Element(VrDictionary.Tags.SourceWaveformSequence, VR.SQ));
                }
                return new SourceWaveformSequenceIOD(elist.Get(VrDictionary.Tags.SourceWaveformSequence));
            }
        }

        public bool HasChannelDerivationDescription { get { return BaseElementList.Exists(VrDictionary.Tags.ChannelDerivationDescription); } }
        /// <summary>
        /// The derivation description is written as VR LO, a long string.
        /// </summary>
        public string ChannelDerivationDescription
        {
            get
            {
                return GetString(VrDictionary.Tags.ChannelDerivationDescription);
            }
            set
            {
                SetString(VrDictionary.Tags.ChannelDerivationDescription, VR.LO, value);
            }
        }

        public bool HasChannelSensitivity { get { return BaseElementList.Exists(VrDictionary.Tags.ChannelSensitivity); } }
        /// <summary>
        /// This value and the other DS values below (correction factor, baseline, skews, offset and
        /// filter settings) stay as text. Parsing them into numbers is left to the caller.
        /// </summary>
        public string ChannelSensitivity
        {
            get
            {
                return GetString(VrDictionary.Tags.ChannelSensitivity);
            }
            set
            {
                SetString(VrDictionary.Tags.ChannelSensitivity, VR.DS, value);
            }
        }

        public bool HasChannelSensitivityUnitsSequence { get { return BaseElementList.Exists(VrDictionary.Tags.ChannelSensitivityUnitsSequence); } }
        /// <summary>
        /// Units for the channel sensitivity come as a code sequence. An empty SQ element is added
        /// on first read if the tag is missing.
        /// </summary>
        public CodeSequenceMacroIOD ChannelSensitivityUnitsSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ChannelSensitivityUnitsSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ChannelSensitivityUnitsSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ChannelSensitivityUnitsSequence));
            }
        }

        public bool HasChannelSensitivityCorrectionFactor { get { return BaseElementList.Exists(VrDictionary.Tags.ChannelSensitivityCorrectionFactor); } }
        /// <summary>
        /// Like the other DS fields, this is returned as text. No numeric default is supplied when
        /// it is absent, so a missing factor comes back however GetString reports an absent tag.
        /// </summary>
        public string ChannelSensitivityCorrectionFactor
        {
            get
            {
                return GetString(VrDictionary.Tags.ChannelSensitivityCorrectionFactor);
            }
            set
            {
                SetString(VrDictionary.Tags.ChannelSensitivityCorrectionFactor, VR.DS, value);
            }
        }

        public bool HasChannelBaseline { get { return BaseElementList.Exists(VrDictionary.Tags.ChannelBaseline); } }
        public string ChannelBaseline
        {
            get
            {
                return GetString(VrDictionary.Tags.ChannelBaseline);
            }
            set
            {
                SetString(VrDictionary.Tags.ChannelBaseline, VR.DS, value);
            }
        }

        public bool HasChannelTimeSkew { get { return BaseElementList.Exists(VrDictionary.Tags.ChannelTimeSkew); } }
        /// <summary>
        /// Channel time skew and channel sample skew are separate DS fields, and setting one does
        /// not touch the other.
        /// </summary>
        public string ChannelTimeSkew
        {
            get
            {
                return GetString(VrDictionary.Tags.ChannelTimeSkew);
            }
            set
            {
                SetString(VrDictionary.Tags.ChannelTimeSkew, VR.DS, value);
            }
        }

        public bool HasChannelSampleSkew { get { return BaseElementList.Exists(VrDictionary.Tags.ChannelSampleSkew); } }
        public string ChannelSampleSkew
        {
            get
            {
                return GetString(VrDictionary.Tags.ChannelSampleSkew);
            }
            set
            {
                SetString(VrDictionary.Tags.ChannelSampleSkew, VR.DS, value);
            }
        }

        public bool HasChannelOffset { get { return BaseElementList.Exists(VrDictionary.Tags.ChannelOffset); } }
        public string ChannelOffset
        {
            get
            {
                return GetString(VrDictionary.Tags.ChannelOffset);
            }
            set
            {
                SetString(VrDictionary.Tags.ChannelOffset, VR.DS, value);
            }
        }

        public bool HasWaveformBitsStored { get { return BaseElementList.Exists(VrDictionary.Tags.WaveformBitsStored); } }
        /// <summary>
        /// Bits stored is an unsigned 16-bit value exposed as an int. Reading it widens the value,
        /// and the whole range from 0 to 65535 fits in an int without loss, so 12 reads back as 12.
        /// </summary>
        public int WaveformBitsStored
        {
            get
            {
                return GetUShort(VrDictionary.Tags.WaveformBitsStored);
            }
            set
            {
                SetUShort(VrDictionary.Tags.WaveformBitsStored, value);
            }
        }

        public bool HasFilterLowFrequency { get { return BaseElementList.Exists(VrDictionary.Tags.FilterLowFrequency); } }
        /// <summary>
        /// The low and high filter frequencies are independent DS strings, and no ordering between
        /// them is checked here.
        /// </summary>
        public string FilterLowFrequency
        {
            get
            {
                return GetString(VrDictionary.Tags.FilterLowFrequency);
            }
            set
            {
                SetString(VrDictionary.Tags.FilterLowFrequency, VR.DS, value);
            }
        }

        public bool HasFilterHighFrequency { get { return BaseElementList.Exists(VrDictionary.Tags.FilterHighFrequency); } }
        public string FilterHighFrequency
        {
            get
            {
                return GetString(VrDictionary.Tags.FilterHighFrequency);
            }
            set
            {
                SetString(VrDictionary.Tags.FilterHighFrequency, VR.DS, value);
            }
        }

        public bool HasNotchFilterFrequency { get { return BaseElementList.Exists(VrDictionary.Tags.NotchFilterFrequency); } }
        /// <summary>
        /// The notch frequency and the notch bandwidth are stored as separate DS strings, with no
        /// link enforced between them.
        /// </summary>
        public string NotchFilterFrequency
        {
            get
            {
                return GetString(VrDictionary.Tags.NotchFilterFrequency);
            }
            set
            {
                SetString(VrDictionary.Tags.NotchFilterFrequency, VR.DS, value);
            }
        }

        public bool HasNotchFilterBandwidth { get { return BaseElementList.Exists(VrDictionary.Tags.NotchFilterBandwidth); } }
        public string NotchFilterBandwidth
        {
            get
            {
                return GetString(VrDictionary.Tags.NotchFilterBandwidth);
            }
            set
            {
                SetString(VrDictionary.Tags.NotchFilterBandwidth, VR.DS, value);
            }
        }

        public bool HasChannelMinimumValue { get { return BaseElementList.Exists(VrDictionary.Tags.ChannelMinimumValue); } }
        public string ChannelMinimumValue
        {
            get
            {
                return GetString(VrDictionary.Tags.ChannelMinimumValue);
            }
            set
            {
                SetString(VrDictionary.Tags.ChannelMinimumValue, VR.OB, value);
            }
        }

        public bool HasChannelMaximumValue { get { return BaseElementList.Exists(VrDictionary.Tags.ChannelMaximumValue); } }
        public string ChannelMaximumValue
        {
            get
            {
                return GetString(VrDictionary.Tags.ChannelMaximumValue);
            }
            set
            {
                SetString(VrDictionary.Tags.ChannelMaximumValue, VR.OB, value);
            }
        }
    }
}
