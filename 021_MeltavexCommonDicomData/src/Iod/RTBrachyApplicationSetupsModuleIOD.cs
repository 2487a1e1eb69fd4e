namespace Meltavex.Common.DicomData.Iod
{
    using System;

    /// <summary>
    /// RT Brachy Application Setups IOD
    /// </summary>
    public sealed class RTBrachyApplicationSetupsModuleIOD : IODLegacy
    {
        /// <summary>
        /// Constructs a new RT Brachy Application Setups IOD
        /// </summary>
        public RTBrachyApplicationSetupsModuleIOD()
        {
        }

        /// <summary>
        /// Constructs a new RT Brachy Application Setups IOD using an existing element list.  
        /// </summary>
        /// <param name="elist">An element list</param>
        public RTBrachyApplicationSetupsModuleIOD(ElementList elist)
            : base(elist)
        {
        }

        /// <summary>
        /// Gets or sets a brachy treatment technique
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If Set is called with a null</exception>
        public string BrachyTreatmentTechnique
        {
            get
            {
                return GetString(VrDictionary.Tags.BrachyTreatmentTechnique);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // CS code; null is refused, any other text is stored as given.
                SetString(VrDictionary.Tags.BrachyTreatmentTechnique, VR.CS, value);
            }
        }

        /// <summary>
        /// Gets or sets the brachy treatment type.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If Set is called with a null</exception>
        public string BrachyTreatmentType
        {
            get
            {
                return GetString(VrDictionary.Tags.BrachyTreatmentType);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Technique and type are separate CS codes; nothing here checks that they fit
                // together.
                SetString(VrDictionary.Tags.BrachyTreatmentType, VR.CS, value);
            }
        }

        /// <summary>
        /// Gets the treatment machine sequence
        /// </summary>
        public TreatmentMachineSequenceIOD TreatmentMachineSequence
        {
            get
            {
                // Reading adds an empty treatment machine sequence if none exists.
                if (!elist.Exists(VrDictionary.Tags.TreatmentMachineSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.TreatmentMachineSequence, VR.SQ));
                }

                return new TreatmentMachineSequenceIOD(elist.Get(VrDictionary.Tags.TreatmentMachineSequence));
            }
        }

        /// <summary>
        /// Gets or sets the Application Setup Sequence tag
        /// </summary>
        public ApplicationSetupSequenceIOD ApplicationSetupSequence
        {
            get
            {
                // The application setup sequence is created on demand, so a read changes the list.
                if (!elist.Exists(VrDictionary.Tags.ApplicationSetupSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ApplicationSetupSequence, VR.SQ));
                }

                return (new ApplicationSetupSequenceIOD(elist.Get(VrDictionary.Tags.ApplicationSetupSequence)));
            }
        }
    }
}
