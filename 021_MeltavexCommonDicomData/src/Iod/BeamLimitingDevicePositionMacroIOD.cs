namespace Meltavex.Common.DicomData.Iod {
    /// <summary>
    /// <para>PS3.3 2007 - Section 10.11</para>
    /// <para>Radiotherapy Beams Macros</para>
    /// <para>Beam Limiting Device Position Macro</para>
    /// </summary>
    public sealed class BeamLimitingDevicePositionMacroIOD
        : IODLegacy {

        /// <summary>
        /// Default constructor.
        /// </summary>
        public BeamLimitingDevicePositionMacroIOD() {
            // no-op
        }

        /// <summary>
        /// Constructor that wraps an element list
        /// </summary>
        /// <param name="elist">List of elements to wrap.</param>
        public BeamLimitingDevicePositionMacroIOD(ElementList elist)
            : base(elist) {
            // no-op
        }

        /// <summary>
        /// <para>PS3.3 2007 - Table 10.11.1</para>
        /// <para>Positions of all leaves for each Beam Limiting Device for this Control Point.</para>
        ///  300A,00B6 Describes the settings of the Beam Limiting Device
        /// </summary>
        public BeamLimitingDevicePositionSequenceIOD BeamLimitingDevicePositionSequence {
            get {
                // The position sequence is added to the wrapped list on first read, so reading it
                // changes the data set.
                if (!elist.Exists(VrDictionary.Tags.BeamLimitingDevicePositionSequence)) {
                    elist.Add(new Element(VrDictionary.Tags.BeamLimitingDevicePositionSequence, VR.SQ));
                }
                return new BeamLimitingDevicePositionSequenceIOD(elist.Get(VrDictionary.Tags.BeamLimitingDevicePositionSequence));
            }
        }
    }
}
