namespace Meltavex.Common.DicomData.Iod {
    using System;

    /// <summary>
    /// PS3.3 2007 - Section C.8.8.1.4 
    /// Beam_Limiting_Device_Leaf_Pairs_Sequence
    /// Describes the attributes of the leaf jaw pairs contained within a single beam limiting Device
    /// </summary>
    public sealed class BeamLimitingDeviceLeafPairsSequenceIOD
        : SQIOD {

        /// <summary>
        /// Instantiate a new Beam_Limiting_Device_Leaf_Pairs_Sequence
        /// </summary>
        public BeamLimitingDeviceLeafPairsSequenceIOD()
            : base(VrDictionary.Tags.BeamLimitingDeviceLeafPairsSequence) {
            // no-op
        }

        /// <summary>
        /// Wrap an existing Beam_Limiting_Device_Leaf_Pairs_Sequence
        /// </summary>
        public BeamLimitingDeviceLeafPairsSequenceIOD(Element e)
            : base(e) {
            // The base constructor receives the element before this null check.
            if (e == null) {
                throw new ArgumentNullException("e");
            }

            // Only the leaf pairs sequence tag is accepted.
            if (e.Tag != VrDictionary.Tags.BeamLimitingDeviceLeafPairsSequence) {
                throw new ApplicationException("Invalid element for Beam_Limiting_Device_Leaf_Pairs_Sequence");
            }
        }

        /// <summary>
        /// PS3.3 2007 - Section C.8.8.1.5
        /// (300A,00B8) Type of radiation beam limiting device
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
        /// PS3.3 2007 - Section C.8.8.3.25
        /// 300A_00B9 Number of leaf or jaw pairs
        /// </summary>
        public string NumberOfLeafJawPairs {
            get {
                return GetString(VrDictionary.Tags.NumberOfLeafJawPairs);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                // The pair count is an IS string, written as given without parsing.
                SetString(VrDictionary.Tags.NumberOfLeafJawPairs, VR.IS, value);
            }
        }
    }
}
