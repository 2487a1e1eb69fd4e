namespace Meltavex.Common.DicomData.Iod
{
    using System;

    /// <summary>
    /// IOD for RT Beams Session Record
    /// </summary>
    public sealed class RTBeamsSessionRecordModuleIOD : IODLegacy
    {
        /// <summary>
        /// Constructs a new RT Beams Session Record IOD
        /// </summary>
        public RTBeamsSessionRecordModuleIOD()
        {
        }

        /// <summary>
        /// Constructs a new RT Beams Session Record IOD using an existing element list.
        /// </summary>
        /// <param name="elist">the element</param>
        public RTBeamsSessionRecordModuleIOD(ElementList elist)
            : base(elist)
        {
        }

        /// <summary>
        /// Gets an operator's name.
        /// </summary>
        public PersonNameList OperatorsName
        {
            get
            {
                // Read-only; the name list is returned for editing, not assigned.
                return GetPersonNameList(VrDictionary.Tags.OperatorsName);
            }
        }

        /// <summary>
        /// Gets or sets a referenced fraction group number
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If Set called with null</exception>
        public string ReferencedFractionGroupNumber
        {
            get
            {
                return GetString(VrDictionary.Tags.ReferencedFractionGroupNumber);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // IS; must be an integer string that matches a fraction group in the plan.
                SetString(VrDictionary.Tags.ReferencedFractionGroupNumber, VR.IS, value);
            }
        }

        /// <summary>
        /// Gets or sets the number of fractions planned
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If Set called with null</exception>
        public string NumberOfFractionsPlanned
        {
            get
            {
                return GetString(VrDictionary.Tags.NumberOfFractionsPlanned);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Kept as IS text, not parsed to an int.
                SetString(VrDictionary.Tags.NumberOfFractionsPlanned, VR.IS, value);
            }
        }

        /// <summary>
        /// Gets or sets the primary dosimeter unit
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If Set called with null</exception>
        public string PrimaryDosimeterUnit
        {
            get
            {
                return GetString(VrDictionary.Tags.PrimaryDosimeterUnit);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // CS code; null is refused, any other text is stored as given.
                SetString(VrDictionary.Tags.PrimaryDosimeterUnit, VR.CS, value);
            }
        }

        /// <summary>
        /// Gets or sets an Ion Beam Sequence
        /// </summary>
        public TreatmentSessionBeamSequenceIOD TreatmentSessionIonBeamSequence
        {
            get
            {
                // The ion beam sequence is created on first read.
                if (!elist.Exists(VrDictionary.Tags.TreatmentSessionIonBeamSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.TreatmentSessionIonBeamSequence, VR.SQ));
                }

                // Wrapped by TreatmentSessionBeamSequenceIOD, the same wrapper type used for other
                // beam sessions.
                return new TreatmentSessionBeamSequenceIOD(elist.Get(VrDictionary.Tags.TreatmentSessionIonBeamSequence));
            }
        }
    }
}
