namespace Meltavex.Common.DicomData.Iod { 
    using System;

    /// <summary>
    /// <para>PS3.3 2007 - Section C.20.8</para>
    /// <para>Additional_Drug_Sequence</para>
    /// </summary>
    public sealed class AdditionalDrugSequenceIOD
        : SQIOD {

        /// <summary>
        /// Instantiate a new AdditionalDrugSequence
        /// </summary>
        public AdditionalDrugSequenceIOD()
            : base(VrDictionary.Tags.AdditionalDrugSequence) {
            // no-op
        }

        /// <summary>
        /// Wrap an existing AdditionalDrugSequence element
        /// </summary>
        public AdditionalDrugSequenceIOD(Element e)
            : base(e) {
            // The base constructor receives the element first, so it must cope with null for this
            // check to be reached.
            if (e == null) {
                throw new ArgumentNullException("e");
            }

            // Any element other than the Additional Drug Sequence is refused, so a wrong element
            // cannot be taken for this one.
            if (e.Tag != VrDictionary.Tags.AdditionalDrugSequence) {
                throw new ApplicationException("Invalid Element for Additional Drug Sequence");
            }
        }

        /// <summary>
        /// <para>Code sequence held in the Additional Drug Sequence</para>
        /// </summary>
        public CodeSequenceMacroIOD CodeSequenceMacro {
            get {
                // The nested code sequence is looked up and created under the same tag as this
                // sequence itself, so on first read an empty SQ element with that tag is added
                // inside this one.
                if (!e.Exists(VrDictionary.Tags.AdditionalDrugSequence)) {
                    e.Add(new Element(VrDictionary.Tags.AdditionalDrugSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.AdditionalDrugSequence));
            }
        }
    }
}
