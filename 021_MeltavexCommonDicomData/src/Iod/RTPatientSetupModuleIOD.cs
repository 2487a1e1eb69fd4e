namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// RT Patient Setup Module
    /// C.8.8.21.1 RT PATIENT SETUP MODULE
    /// </summary>
    public sealed class RTPatientSetupModuleIOD : IODLegacy
    {
        /// <summary>
        /// RTPatientSetupModuleIOD default constructor
        /// </summary>
        public RTPatientSetupModuleIOD() : base() { }

        /// <summary>
        /// RTPatientSetupModuleIOD constructor
        /// </summary>
        /// <param name="elist">Element list to use</param>
        public RTPatientSetupModuleIOD(ElementList elist) : base(elist) { }

        /// <summary>
        /// PatientSetupSequence
        /// </summary>
        public PatientSetupSequenceIOD PatientSetupSequence
        {
            get
            {
                // The patient setup sequence is created on first read, and setup items are then
                // added through the returned wrapper.
                if (!elist.Exists(VrDictionary.Tags.PatientSetupSequence))
                    elist.Add(new Element(VrDictionary.Tags.PatientSetupSequence, VR.SQ));

                return new PatientSetupSequenceIOD(elist.Get(VrDictionary.Tags.PatientSetupSequence));
            }
        }

    }
}
