namespace Meltavex.Common.DicomData.Iod
{
    #region Using System
    using System;
    #endregion

    /// <summary>
    ///     Contrast Bolus Administration Route Sequence
    /// </summary>
    [Serializable]
    public sealed class ContrastBolusAdministrationRouteSequenceIOD : SQIOD
    {
        /// <summary>
        /// The minimal elements you're going to need to create this object
        /// </summary>
        public ContrastBolusAdministrationRouteSequenceIOD()
            : base(VrDictionary.Tags.ContrastBolusAdministrationRouteSequence)
        {
        }

        /// <summary>
        ///     Creates the sequence from an existing Contrast Bolus Administration Route Sequence element
        /// </summary>
        public ContrastBolusAdministrationRouteSequenceIOD(Element e)
            : base(e)
        {
            // The base constructor has already run before this null test.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Only the Administration Route Sequence tag is accepted.
            if (e.Tag != VrDictionary.Tags.ContrastBolusAdministrationRouteSequence)
            {
                throw new ApplicationException("Invalid Element for Contrast Bolus Administration Route Sequence");
            }
        }

        /// <summary>
        ///     The CodeSequenceMacro value
        /// </summary>
        public CodeSequenceMacroIOD CodeSequenceMacro
        {
            get
            {
                // Looks for a nested element with the same tag as this sequence and creates it
                // empty if missing.
                if (!e.Exists(VrDictionary.Tags.ContrastBolusAdministrationRouteSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ContrastBolusAdministrationRouteSequence, VR.SQ));
                }

                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.ContrastBolusAdministrationRouteSequence));
            }
        }

        /// <summary>
        ///     The AdditionalDrugSequence value
        /// </summary>
        public AdditionalDrugSequenceIOD AdditionalDrugSequence
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.AdditionalDrugSequence))
                {
                    // Created empty on first read.
                    e.Add(new Element(VrDictionary.Tags.AdditionalDrugSequence, VR.SQ));
                }

                return new AdditionalDrugSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.AdditionalDrugSequence));
            }
        }
    }
}
