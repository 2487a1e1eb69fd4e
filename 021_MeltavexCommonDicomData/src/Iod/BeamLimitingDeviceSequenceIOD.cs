namespace Meltavex.Common.DicomData.Iod {
    using System;

    /// <summary>
    /// PS3.3 2007 - Section C.8.8.1.2 
    /// Beam_Limiting_Device_Sequence
    /// </summary>
    public sealed class BeamLimitingDeviceSequenceIOD
        : SQIOD {

        /// <summary>
        /// Instantiate a new Beam_Limiting_Device_Sequence
        /// </summary>
        public BeamLimitingDeviceSequenceIOD()
            : base(VrDictionary.Tags.BeamLimitingDeviceSequence) {
            // no-op
        }

        /// <summary>
        /// Wrap an existing Beam_Limiting_Device_Sequence element
        /// </summary>
        public BeamLimitingDeviceSequenceIOD(Element e)
            : base(e) {
            // The base constructor receives the element before this null check.
            if (e == null) {
                throw new ArgumentNullException("e");
            }

            // Any element other than the Beam Limiting Device Sequence is refused.
            if (e.Tag != VrDictionary.Tags.BeamLimitingDeviceSequence) {
                throw new ApplicationException("Invalid Element for Beam_Limiting_Device_Sequence");
            }
        }

        /// <summary>
        /// PS3.3 2007 - Section C.8.8.1.3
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
        /// PS3.3 2007 - Section C.8.8.3.24
        /// (300A,00BA) Distance from the source to the beam limiting device measured along a ray passing through the isocenter and the source
        /// </summary>
        public DecimalList SourcetoBeamLimitingDeviceDistance {
            get {
                // The distance list is added empty on first read, as DS.
                if (!e.Exists(VrDictionary.Tags.SourceToBeamLimitingDeviceDistance)) {
                    e.Add(new Element(VrDictionary.Tags.SourceToBeamLimitingDeviceDistance, VR.DS));
                }
                return new DecimalList(e.GetSequenceElement(VrDictionary.Tags.SourceToBeamLimitingDeviceDistance));
            }
        }

        /// <summary>
        /// PS3.3 2007 - Section C.8.8.3.25
        /// (300A,00B9) Number of leaf or jaw pairs.
        /// </summary>
        public string NumberOfLeafJawPairs {
            get {
                return GetString(VrDictionary.Tags.NumberOfLeafJawPairs);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.NumberOfLeafJawPairs, VR.IS, value);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Section C.8.8.3.26
        /// (300A,00BE) Position of the beam limiting device tips as projected to the plane of isocenter.
        /// </summary>
        public string LeafPositionBoundaries {
            get {
                return GetString(VrDictionary.Tags.LeafPositionBoundaries);
            }
            set {
                // The boundaries are set as one raw DS string, unlike LeafJawPositions, which is
                // exposed as a DecimalList; several values must already be in the string.
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.LeafPositionBoundaries, VR.DS, value);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Section C.8.8.3.26
        /// (300A,011A) Position of the leaf or jaw pairs.
        /// </summary>
        public DecimalList LeafJawPositions {
            get {
                // Leaf or jaw positions are created as an empty DS list on first read.
                if (!e.Exists(VrDictionary.Tags.LeafJawPositions)) {
                    e.Add(new Element(VrDictionary.Tags.LeafJawPositions, VR.DS));
                }
                return new DecimalList(e.GetSequenceElement(VrDictionary.Tags.LeafJawPositions));
            }
        }
    }
}
