namespace Meltavex.Common.DicomData.Iod {
    using System;
    
    /// <summary>
    /// <para>PS3.3 2007 - Section 10.12.11</para>
    /// <para>300A,00B6 Beam_Limiting_Device_Position_Sequence</para>
    /// <para>Describes the settings of the Beam Limiting Device</para>
    /// </summary>
    public sealed class BeamLimitingDevicePositionSequenceIOD
        : SQIOD {

        /// <summary>
        /// Instantiate a new Beam_Limiting_Device_Position_Sequence
        /// </summary>
        public BeamLimitingDevicePositionSequenceIOD()
            : base(VrDictionary.Tags.BeamLimitingDevicePositionSequence) {
            // no-op
        }
 
        /// <summary>
        /// Wrap an existing Beam_Limiting_Device_Position_Sequence
        /// </summary>
        public BeamLimitingDevicePositionSequenceIOD(Element e)
            : base(e) {
            // The base constructor has already taken the element before this check.
            if (e == null) {
                throw new ArgumentNullException("e");
            }

            // Only the position sequence tag is accepted, which keeps the macro getter and this
            // wrapper on the same element.
            if (e.Tag != VrDictionary.Tags.BeamLimitingDevicePositionSequence) {
                throw new ApplicationException("Invalid Element for Beam_Limiting_Device_Position_Sequence");
            }
        }
        /// <summary>
        /// <para>PS3.3 2007 - Table 10.11.2</para>
        /// <para>(300A,00B8) Type of radiation beam limiting device.</para>
        /// </summary>
        public string RTBeamLimitingDeviceType {
            get {
                return GetString(VrDictionary.Tags.RTBeamLimitingDeviceType);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.RTBeamLimitingDeviceType, VR.CS, value);
            }
        }

        /// <summary>
        /// <para>PS3.3 2007 - Table 10.11.2</para>
        /// <para>(300A,011A) Position of the leaf or jaw pairs.</para>
        /// </summary>
        public DecimalList LeafJawPositions {
            get {
                // The position list is created as DS on first read; with no values yet, the
                // DecimalList starts out empty.
                if (!e.Exists(VrDictionary.Tags.LeafJawPositions)) {
                    e.Add(new Element(VrDictionary.Tags.LeafJawPositions, VR.DS));
                }
                return new DecimalList(e.GetSequenceElement(VrDictionary.Tags.LeafJawPositions));
            }
        }
    }
}
