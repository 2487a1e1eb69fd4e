namespace Meltavex.Common.DicomData.Iod {
    using System;
    
    /// <summary>
    /// <para>PS3.3 2007 - Section 10.12.19</para>
    /// <para>Beam_Limiting_Device_Tolerance_Sequence</para>
    /// <para>Tolerance values for the verification of the Beam Limiting Device Position Sequence.</para>
    /// </summary>
    public sealed class BeamLimitingDeviceToleranceSequenceIOD
        : SQIOD {

        /// <summary>
        /// Instantiate a new Beam_Limiting_Device_Tolerance_Sequence
        /// </summary>
        public BeamLimitingDeviceToleranceSequenceIOD()
            : base(VrDictionary.Tags.BeamLimitingDeviceToleranceSequence) {
            // no-op
        }
 
        /// <summary>
        /// Wrap an existing Beam_Limiting_Device_Tolerance_Sequence
        /// </summary>
        public BeamLimitingDeviceToleranceSequenceIOD(Element e)
            : base(e) {
            // The base constructor has already run with this element.
            if (e == null) {
                throw new ArgumentNullException("e");
            }

            // Only the tolerance sequence tag is accepted.
            if (e.Tag != VrDictionary.Tags.BeamLimitingDeviceToleranceSequence) {
                throw new ApplicationException("Invalid Element for Beam_Limiting_Device_Tolerance_Sequence");
            }
        }
        /// <summary>
        /// <para>PS3.3 2007 - Section 10.12.20</para>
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
        /// <para>PS3.3 2007 - Section 10.12.20</para>
        /// <para>Maximum permitted difference of the leaf or jaw positions.</para>
        /// </summary>
        public string BeamLimitingDevicePositionTolerance {
            get {
                return GetString(VrDictionary.Tags.BeamLimitingDevicePositionTolerance);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                // The tolerance is stored as a DS string without parsing, so the caller must
                // supply valid decimal text.
                SetString(VrDictionary.Tags.BeamLimitingDevicePositionTolerance, VR.DS, value);
            }
        }
    }
}
